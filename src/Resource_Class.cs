/*
 * Holds a resource type with current and maximum amounts, plus its UI text and icon.
 */
using UnityEngine;

using TMPro;
using UnityEngine.UI;

public class Resource_Class 
{
    public Scriptable_Resource resource;
    public int amount;
    public int maxAmount;

    public TextMeshProUGUI text;
    public Image container;
}
