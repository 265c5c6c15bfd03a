/*
 * Shows one resource's icon and the player's current amount, and reports its index and resource to
 * a callback when clicked. Enter and Exit switch the border between its normal and hover colours.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ResourceButton : MonoBehaviour
{
    static readonly Color32 outlineNormalColor = new Color32(69, 72, 77, 255);
    static readonly Color32 outlineHoverColor = new Color32(123, 185, 31, 255);

    public Image icon;
    public TMP_Text amount;
    public Image border;

    Scriptable_Resource resource;

    int index;
    Action<int, Scriptable_Resource> callback;

    public void Set(Scriptable_Resource resource, int index, Action<int, Scriptable_Resource> callback)
    {
        this.resource = resource;
        this.index = index;
        this.callback = callback;
        this.icon.sprite = resource.icon;
        this.border.color = outlineNormalColor;

        // Stops at the first matching entry; if the player holds none of the resource, the amount
        // text is left as it was.
        foreach (Cost c in Player_ResourceManager.Instance.resources)
        {
            if (c.resource == resource)
            {
                this.amount.text = c.amount.ToString("n0");
                return;
            }
        }
    }

    public void Click()
    {
        callback(index, resource);
    }

    public void Enter()
    {
        this.border.color = outlineHoverColor;
    }

    public void Exit()
    {
        this.border.color = outlineNormalColor;
    }
}
