using UnityEngine;
using TMPro;

/// <summary>
/// One shared prompt panel for input rebinding.
/// </summary>
public class RebindPopup : MonoBehaviour
{
    public GameObject group;
    public TMP_Text text;
    
    public void Show()
    {
        Show("Listening for input...");
    }

    //Meant to be used by input rebinding menu.
    public void Show(string message)
    {
        text.text = message;
        group.SetActive(true);
    }

    public void Hide()
    {
        group.SetActive(false);
    }

    //Usually used when a user tries to rebind an input that is already bound to something else.
    public void ShowWarning()
    {
        // Changes only the text; the panel stays in whatever shown state it already had.
        text.text = "Input already in use. Try again...";
    }
}
