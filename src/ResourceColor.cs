/// <summary>
/// UI colour of each resource, a key of UIColorLibrary.resourceColor; it follows ResourceTypes.
/// </summary>
public enum ResourceColor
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
    Bread
}
