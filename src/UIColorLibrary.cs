/*
 * Holds static lookup tables that map item sets, crafting states, building styles, paint colours,
 * resources and damage kinds to UI colours. Each entry is written as a Color32 with byte channels
 * and stored as a Color, so Unity converts each channel by dividing by 255. The tables are plain
 * public static dictionaries, shared by all callers and built once when the class is first used.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static and mutable: any code that adds or replaces an entry changes the colour every caller sees
/// from then on.
/// </summary>
public static class UIColorLibrary
{
    /// <summary>
    /// Indexing with an ItemSet that has no entry throws KeyNotFoundException, so a new set needs a
    /// row here and in abilityAtiveColors; TryGetValue avoids the exception. WateringCan and
    /// FishingRod share one value.
    /// </summary>
    public static Dictionary<ItemSet, Color> weaponSetColors = new Dictionary<ItemSet, Color>() {
        { ItemSet.Iron, new Color32(45, 114, 105, 255) },
        { ItemSet.Fisherman, new Color32(68, 117, 145, 255) },
        { ItemSet.Forged, new Color32(105, 133, 193, 255) },
        { ItemSet.Knight, new Color32(200, 146, 0, 255) },
        { ItemSet.Platinum, new Color32(89, 96, 101, 255) },
        { ItemSet.Steel, new Color32(130, 78, 78, 255) },
        { ItemSet.Magic, new Color32(101, 81, 128, 255) },
        { ItemSet.Nature, new Color32(84, 126, 62, 255) },
        { ItemSet.Pirate, new Color32(176, 113, 59, 255) },
        { ItemSet.Exotic, new Color32(135, 88, 122, 255) },
        { ItemSet.Grey, new Color32(46, 47, 49, 255) },
        { ItemSet.Food, new Color32(77, 106, 81, 255) },
        { ItemSet.WateringCan, new Color32(78, 120, 154, 255) },
        { ItemSet.Torch, new Color32(181, 130, 66, 255) },
        { ItemSet.FishingRod, new Color32(78, 120, 154, 255) },
        { ItemSet.FishRaw, new Color32(68, 117, 145, 255) }
    };

    /// <summary>
    /// Parallel to weaponSetColors with the same sixteen keys; most values are brighter, while
    /// Grey, Food, Torch and FishRaw repeat the weaponSetColors value exactly.
    /// </summary>
    public static Dictionary<ItemSet, Color> abilityAtiveColors = new Dictionary<ItemSet, Color>() {
        { ItemSet.Iron, new Color32(58, 200, 182, 255) },
        { ItemSet.Fisherman, new Color32(86, 194, 255, 255) },
        { ItemSet.Forged, new Color32(144, 179, 255, 255) },
        { ItemSet.Knight, new Color32(255, 189, 9, 255) },
        { ItemSet.Platinum, new Color32(189, 201, 210, 255) },
        { ItemSet.Steel, new Color32(251, 131, 131, 255) },
        { ItemSet.Magic, new Color32(191, 144, 210, 255) },
        { ItemSet.Nature, new Color32(133, 197, 100, 255) },
        { ItemSet.Pirate, new Color32(255, 158, 76, 255) },
        { ItemSet.Exotic, new Color32(255, 141, 224, 255) },
        { ItemSet.Grey, new Color32(46, 47, 49, 255) },
        { ItemSet.Food, new Color32(77, 106, 81, 255) },
        { ItemSet.WateringCan, new Color32(86, 194, 255, 255) },
        { ItemSet.Torch, new Color32(181, 130, 66, 255) },
        { ItemSet.FishingRod, new Color32(86, 194, 255, 255) },
        { ItemSet.FishRaw, new Color32(68, 117, 145, 255) }
    };

    /// <summary>
    /// Three crafting states; as a Color each channel is the byte over 255, so Color32(183, 159,
    /// 56, 255) becomes about (0.718, 0.624, 0.220, 1.0).
    /// </summary>
    public static Dictionary<CraftingColor, Color> craftingColors = new Dictionary<CraftingColor, Color>() {
        { CraftingColor.YellowCanCraft, new Color32(183, 159, 56, 255) },
        { CraftingColor.RedNoCraft, new Color32(166, 93, 88, 255) },
        { CraftingColor.Grey, new Color32(166, 166, 166, 255) }
    };

    /// <summary>
    /// Only three styles are keyed; the trailing comma after the last entry is allowed in a C#
    /// collection initializer.
    /// </summary>
    public static Dictionary<StyleColor, Color> styleColors = new Dictionary<StyleColor, Color>() {
        {StyleColor.Wooden, new Color32(121, 93, 77, 255)},
        {StyleColor.Stone, new Color32(135, 135, 135, 255)},
        {StyleColor.Ornate, new Color32(164, 139, 112, 255)},
    };

    /// <summary>
    /// PaintColor.BrownLight reuses the value of CraftingColor.YellowCanCraft, and StoneLight and
    /// StoneDark repeat the values used for the Stone style and the Stone resource.
    /// </summary>
    public static Dictionary<PaintColor, Color> paintColors = new Dictionary<PaintColor, Color>() {
        { PaintColor.Blue, new Color32(94, 127, 190, 255) },
        { PaintColor.Red, new Color32(202, 230, 106, 255) },
        { PaintColor.Teal, new Color32(72, 149, 132, 255) },
        { PaintColor.Purple, new Color32(128, 103, 159, 255) },
        { PaintColor.Yellow, new Color32(188, 182, 102, 255) },
        { PaintColor.BrownDark, new Color32(106, 84, 77, 255) },
        { PaintColor.BrownLight, new Color32(183, 159, 56, 255) },
        { PaintColor.StoneLight, new Color32(135, 135, 135, 255) },
        { PaintColor.StoneDark, new Color32(101, 101, 101, 255) },
        { PaintColor.White, new Color32(217, 217, 217, 255) }
    };

    /// <summary>
    /// Twenty-six resources are keyed. Several share one value, such as DarkEssence, SalvagedMetal,
    /// Sapphire and HappySapling, or Limestone, Flour and Bread, so each group renders identically.
    /// </summary>
    public static Dictionary<ResourceColor, Color> resourceColor = new Dictionary<ResourceColor, Color>() {
        {ResourceColor.GoldCoins, new Color32(166, 142, 64, 255) },
        {ResourceColor.Wood, new Color32(87, 62, 47, 255) },
        {ResourceColor.Stone,new Color32(101, 101, 101, 255) },
        {ResourceColor.Fibers,new Color32(137, 130, 105, 255) },
        {ResourceColor.Limestone,new Color32(118, 114, 101, 255) },
        {ResourceColor.Clay,new Color32(149, 130, 113, 255) },
        {ResourceColor.Coal,new Color32(88, 90, 101, 255) },
        {ResourceColor.Glass,new Color32(153, 172, 183, 255) },
        {ResourceColor.IronShards,new Color32(137, 137, 137, 255) },
        {ResourceColor.LightStone,new Color32(128, 151, 159, 255) },
        {ResourceColor.DarkEssence,new Color32(104, 99, 111, 255) },
        {ResourceColor.SalvagedMetal,new Color32(104, 99, 111, 255) },
        {ResourceColor.Sapphire,new Color32(104, 99, 111, 255) },
        {ResourceColor.BlueBerry,new Color32(148, 160, 193, 255) },
        {ResourceColor.Wheat,new Color32(239, 205, 148, 255) },
        {ResourceColor.Banana,new Color32(255, 232, 98, 255) },
        {ResourceColor.Lavender,new Color32(174, 162, 188, 255) },
        {ResourceColor.Pumpkin,new Color32(251, 192, 113, 255) },
        {ResourceColor.Marigold,new Color32(255, 253, 0, 255) },
        {ResourceColor.Watermelon,new Color32(255, 186, 158, 255) },
        {ResourceColor.Rose,new Color32(200, 129, 118, 255) },
        {ResourceColor.Passionfruit,new Color32(183, 145, 170, 255) },
        {ResourceColor.CreepingVine,new Color32(118, 150, 135, 255) },
        {ResourceColor.HappySapling,new Color32(104, 99, 111, 255) },
        {ResourceColor.Flour,new Color32(118, 114, 101, 255) },
        { ResourceColor.Bread,new Color32(118, 114, 101, 255) }
    };

    /// <summary>
    /// Four damage kinds keyed by DamageColor; a kind without a row here throws on indexed lookup,
    /// just like the other tables.
    /// </summary>
    public static Dictionary<DamageColor, Color> damageColor = new Dictionary<DamageColor, Color>() {
        {DamageColor.Normal, new Color32(236, 143, 24, 255) },
        {DamageColor.Player, new Color32(237, 88, 88, 255) },
        {DamageColor.Crit, new Color32(237, 221, 88, 255) },
        {DamageColor.Heal, new Color32(120, 152, 27, 255) }
    };
}
