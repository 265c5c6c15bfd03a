/*
 * A menu-creatable asset that holds one item's display and gameplay data: its name, icon, texts,
 * stats, crafting cost, sound IDs, equip type and handedness. It also links the item to its
 * equipable, item set, group and world item. Several serialized private fields are exposed only
 * through read-only properties, so other code can read but not reassign them. The private colour
 * helpers pick a colour from the item set or from the equip type.
 */
using UnityEngine;
using UnityEngine.UI;
using MackySoft.SerializeReferenceExtensions;
using Stem;
using Unity.Collections;
using Unity.Jobs;
using FIMSpace;


[CreateAssetMenu(menuName = "Item UI Profile", fileName = "NEW Item Profile")]
public class ItemProfile : ScriptableObject
{
    private bool titleToggle;

    private bool equipToggle;

    /// <summary>
    /// This public field hides the inherited Object.name, so reading name through an ItemProfile
    /// reference gives this string rather than the asset's name.
    /// </summary>
    public string name;

    [SerializeField] private bool spawnPrefab;

    public Equipable item;

    public Equipable Item
    {
        get { return item; }
    }

    public bool SpawnPrefab
    {
        get { return spawnPrefab; }
    }

    [SerializeField] protected ItemSet _itemSet;

    [SerializeField] private ItemUseType _useType = ItemUseType.None;

    public virtual ItemUseType useType
    {
        get { return _useType; }
    }

    private void Title()
    {
        // Each call flips the flag, so two calls restore the previous value.
        titleToggle = !titleToggle;
    }

    [SoundID] public ID equipSound;

    [SoundID] public ID useSound;

    public bool unlocked;

    public ItemSet itemSet
    {
        get { return _itemSet; }
    }

    [SerializeField] private bool bonusItem;

    public bool BonusItem
    {
        get { return bonusItem; }
    }

    public Sprite icon;

    public ItemEquipType equipType;

    [TextArea(2, 10)] public string flavour;

    [TextArea(3, 10)] public string description;

    public Stat[] stats;

    public Cost[] craftingCost;

    public ActivationType activationSource;
    public Handedness handedness;

    private Color ColorUI()
    {
        return UIColorLibrary.weaponSetColors[itemSet];
    }

    private Color ColorButton()
    {
        // Place maps to green and Equip to cyan; every other equip type falls through to yellow.
        if (equipType == ItemEquipType.Place)
        {
            return Color.green;
        }
        else if (equipType == ItemEquipType.Equip)
        {
            return Color.cyan;
        }
        else
        {
            return Color.yellow;
        }
    }

    /// <summary>
    /// Unity does not serialize multidimensional arrays, so this 8 by 4 grid is newly allocated
    /// with null entries whenever an instance is created or loaded, and is never stored in the
    /// asset.
    /// </summary>
    public Texture2D[,] SquareCelledMatrix = new Texture2D[8, 4];

    public ItemGroup itemGroup;

    public WorldItem worldItem;
}
