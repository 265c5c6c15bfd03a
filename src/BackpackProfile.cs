/*
 * Data asset for one backpack tier: display text, icon, purchase cost, preview prefab, hotbar slot
 * count and resource capacity.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Backpack Profile", fileName ="NEW Backpack Profile")]
public class BackpackProfile : ScriptableObject
{
    public Sprite icon;

    public new string name;
    [TextArea(3, 5)]
    public string description;
    [TextArea(3, 5)]
    public string flavour;

    public Cost[] cost;

    public GameObject prefab;
    public int hotbarSlots = 3;
    public int resourceCapcity = 250;
}
