/*
 * Holds an item button's icon, outline and glow images plus drag and click flags.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemButtonUI : MonoBehaviour
{
    public Image icon;
    public Image colourOutline;
    public Image colourGlow;

    WeaponRackController controller;

    public bool dragEnabled;
    public bool clicked;

    public float t;
}
