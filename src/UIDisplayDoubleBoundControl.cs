/*
 * Shows two bindings joined by " + ". With both empty, the text is " + ", so it stays visible.
 */
using UnityEngine;
using TMPro;
using UnityEngine.InputSystem;

public class UIDisplayDoubleBoundControl : UIDisplayBoundControl
{
    public string actionName2;
    public string partName2;

    protected override string GetText()
    {
        return GetDisplayString(actionName, partName) + " + " + GetDisplayString(actionName2, partName2);
    }
}
