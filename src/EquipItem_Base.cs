/*
 * Asset describing an equippable item: its prefab, Equipable component, item set, icon, stats,
 * equip sound, crafting cost and unlock state. Use does nothing and useType returns the serialized
 * value; both are virtual, so subclasses can replace them.
 */
using Stem;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(menuName = "Item/Base")]
public class EquipItem_Base : ScriptableObject
{
    private bool titleToggle;
    private bool equipToggle;
    public string name;

    public GameObject prefab;

    [SerializeField] protected Equipable item;
    public Equipable Item => item;

    [SerializeField] protected ItemSet _itemSet;
    public ItemSet itemSet => _itemSet;

    public bool unlocked = false;

    public Sprite icon;

    public ItemEquipType equipType;

    [TextArea(4, 13)] public string attributes;

    public Stat[] stats;

    [SoundID] public ID equipSound;

    [SerializeField] private ItemUseType _useType = ItemUseType.None;

    public virtual ItemUseType useType => _useType;
    public virtual void Use() {}

    Color ColorUI()
    { return UIColorLibrary.weaponSetColors[itemSet]; }

    /// <summary>
    /// None maps to green, Equip to cyan, and every other equip type to yellow.
    /// </summary>
    Color ColorButton()
    {
        if (equipType == ItemEquipType.None)
        { return Color.green; }
        else if (equipType == ItemEquipType.Equip)
        { return Color.cyan; }
        else return Color.yellow;
    }

    public Texture2D[,] SquareCelledMatrix = new Texture2D[8, 4];
    public Cost[] craftingCost;

    void Title() { titleToggle = !titleToggle; }
}
