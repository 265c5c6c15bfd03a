/*
 * Draws an on-screen debug list of legacy Input Manager button and axis states. Awake copies the
 * public name fields into a button list and an axis list once. Each OnGUI pass then draws a header
 * box, then one row per button, then one row per axis, reading live values by name. Every name
 * must match an axis set up in the Input Manager, or Input.GetButton and Input.GetAxis raise an
 * error.
 */
using System.Collections.Generic;
using UnityEngine;

public class Xbox_Controller_Test : MonoBehaviour
{
    public string A = "A";
    public string B = "B";
    public string X = "X";
    public string Y = "Y";
    public string LB = "LeftBumper";
    public string RB = "RightBumper";
    public string back = "Back";
    public string start = "Start";
    public string LClick = "LeftStickClick";
    public string RClick = "RightStickClick";

    public string LX = "LX";
    public string LY = "LY";
    public string RX = "RX";
    public string RY = "RY";

    public string DPadX = "DPad-X";
    public string DPadY = "DPad-Y";

    public string LTrigger = "LeftTrigger";
    public string RTrigger = "RightTrigger";

    List<string> buttons = new List<string>();
    List<string> axes = new List<string>();

    void Awake()
    {
        CreateDictionaries();
    }

    /// <summary>
    /// Runs only from Awake, so editing the name fields later does not change what is shown. A
    /// second call would add every name again.
    /// </summary>
    void CreateDictionaries()
    {
        buttons.Add(A);
        buttons.Add(B);
        buttons.Add(X);
        buttons.Add(Y);
        buttons.Add(LB);
        buttons.Add(RB);
        buttons.Add(back);
        buttons.Add(start);
        buttons.Add(LClick);
        buttons.Add(RClick);

        axes.Add(LX);
        axes.Add(LY);
        axes.Add(RX);
        axes.Add(RY);
        axes.Add(DPadX);
        axes.Add(DPadY);
        axes.Add(LTrigger);
        axes.Add(RTrigger);
    }

    void OnGUI()
    {
        // Each row moves the box down 25 pixels. The header is at y 0 and the ten buttons run from
        // 25 to 250, so the first axis row lands at 275.
        Rect upperLeftCoordRect = new Rect(0, 0, 150, 25);

        string text = "Xbox Input";
        GUI.Box(upperLeftCoordRect, text);

        for(int i = 0; i < buttons.Count; ++i)
        {
            upperLeftCoordRect.y += 25;
            text = string.Format("{0} = {1}", buttons[i], Input.GetButton(buttons[i]));
            GUI.Box(upperLeftCoordRect, text);
        }

        for (int i = 0; i < axes.Count; ++i)
        {
            upperLeftCoordRect.y += 25;
            // F1 rounds the axis value to one decimal place, so 0.96 shows as 1.0.
            text = string.Format("{0} = {1}", axes[i], Input.GetAxis(axes[i]).ToString("F1"));
            GUI.Box(upperLeftCoordRect, text);
        }
    }

    void Update()
    {
        
    }
}
