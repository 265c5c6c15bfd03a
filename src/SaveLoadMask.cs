using System;

/// <summary>
/// Selects which parts of the save SaveManager writes or reads. Single bits are the parts; the
/// upper-case names and the *Logic/CavePose names are the sets the game passes around.
/// </summary>
[Flags]
public enum SaveLoadMask
{
    None = 0,
    Global = 1 << 0,
    PlayerPos = 1 << 1,
    PlayerClothes = 1 << 2,
    PlayerEquipment = 1 << 3,
    PlayerHealth = 1 << 4,
    PlayerInventory = 1 << 5,
    Databases = 1 << 6,
    BuiltStructures = 1 << 7,
    RestoredStructures = 1 << 8,
    NaturalResources = 1 << 9,
    Quests = 1 << 10,
    /// <summary>Past the 11 bits SaveManager.PrintMask lists.</summary>
    DroppedBackpacks = 1 << 11,

    PLAYER_ALL = PlayerPos | PlayerClothes | PlayerEquipment | PlayerHealth | PlayerInventory,
    LEVEL_INFO = BuiltStructures | RestoredStructures | NaturalResources,
    All = Global | PLAYER_ALL | Databases | LEVEL_INFO | Quests | DroppedBackpacks,

    /// <summary>Written from the main menu for a new file: the chosen look and the clock.</summary>
    NEW_GAME_SAVE = Global | PlayerClothes,
    /// <summary>Entering the first scene of a new file: look, fresh databases, the level (vendors, resource spawners), quests and packs.</summary>
    NEW_GAME_LOAD = PlayerClothes | Databases | LEVEL_INFO | Quests | DroppedBackpacks,
    /// <summary>A saved scene that can't be loaded: everything but the position.</summary>
    INVALID_POS_LOAD = All & ~PlayerPos,

    /// <summary>
    /// Reload after a death: the saved resources (the lost ones lie in the dropped pack), full
    /// health, the level and the dropped packs; the player starts at the scene's spawn.
    /// </summary>
    DeathLogic = PlayerHealth | PlayerInventory | LEVEL_INFO | DroppedBackpacks,
    /// <summary>A cave death reloads like any death ...</summary>
    SpawnInCaveLogic = DeathLogic,
    /// <summary>... but starts at the position saved on entering the cave.</summary>
    CavePose = PlayerPos,
    DEATH_RELOAD = DeathLogic,
    DEATH_RELOAD_CAVE = SpawnInCaveLogic | CavePose,
    /// <summary>Kept in memory before a cave death reload: the cave level and the new pack.</summary>
    DEATH_SAVE = LEVEL_INFO | DroppedBackpacks
}
