/// <summary>
/// Identity of a resource. The names are shown to the player and used as stat keys, so they match
/// the resource list of ResourceColor, plus Fish (the raw fish a catch gives) and Munny.
/// </summary>
public enum ResourceTypes
{
    GoldCoins,
    Wood,
    Stone,
    Fibers,
    Limestone,
    Clay,
    Coal,
    Glass,
    IronShards,
    LightStone,
    DarkEssence,
    SalvagedMetal,
    Sapphire,
    BlueBerry,
    Wheat,
    Banana,
    Lavender,
    Pumpkin,
    Marigold,
    Watermelon,
    Rose,
    Passionfruit,
    CreepingVine,
    HappySapling,
    Flour,
    Bread,
    Fish,
    /// <summary>Never blocked by the carry cap when picked up.</summary>
    Munny
}
