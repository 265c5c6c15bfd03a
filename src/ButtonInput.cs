/*
 * Caches one Unity button's states: ReadInput polls its down, held and released flags by
 * inputName, and inUse is true while any of the three is set.
 */
using UnityEngine;

[System.Serializable]
public class ButtonInput : CustomPlayerInput
{
    public override bool inUse
    {
        get
        {
            if (press || hold || up)
                return true;
            else
                return false;
        }
    }

    public bool press { get; private set; }
    public bool hold { get; private set; }
    public bool up { get; private set; }

    [HideInInspector]
    public ButtonCommand command;

    public ButtonInput(string inputName, string cmdName)
    {
        name = inputName;
        // ReadInput polls by inputName, so cmdName, not inputName, picks the button that gets
        // read.
        this.inputName = cmdName;
    }


    public override void ReadInput()
    {
        press = Input.GetButtonDown(inputName);
        hold = Input.GetButton(inputName);
        up = Input.GetButtonUp(inputName);
    }

}
