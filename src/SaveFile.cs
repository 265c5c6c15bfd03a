/*
 * Defines the serializable save-game data: a SaveFile root holds per-world values, a PlayerData
 * record, game-wide unlocks in DataBaseSaveData, quest data and a dictionary of LevelData keyed by
 * scene name. Constructors flatten Unity objects such as transforms, placed objects and plants
 * into plain floats and strings. SerializableVector3 stands in for Vector3, both as a stored
 * position and as a dictionary key for per-position state. A new SaveFile seeds one LevelData per
 * build-settings scene whose name passes ValidSceneName, and GlobalData converts between 1-based
 * calendar fields and the 0-based TimeData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
// Save file is the main data set that will hold all data that we need to save and retain in between visits.

[Serializable]
public class SaveFile
{
    // Name of the save file.
    public string fileName;

    // Last world the player was in
    public string worldName;

    // Version at the time of creation.
    public string versionAtCreation;

    // Current Game version.
    public string version;

    //Play time
    public TimeSpan playTime;

    // --  Day / Night Cycle Info
    public bool firstTimeLoad = true;

    /// <summary>
    /// New files start with this scene index and name; the constructor leaves them as they are.
    /// </summary>
    public int scene = 3;
    public string sceneName = "IslandScene";

    /// <summary>
    /// Initial world time given as year, month, day, hour; LevelData.timeLevelExited starts from
    /// the same value.
    /// </summary>
    public TimeData time = new(0, 0, 0, 7.4f);

    //Player Save Data
    public PlayerData playerData = new();

    // Objects that are allowed to stay in between scenes
    public Dictionary<string, bool> interSceneObjects = new();

    //Database save data
    public DataBaseSaveData dataBases = new();
    
    public string musicTrack;
    public string ambienceTrack;

    public string areaName;

    public Dictionary<string, LevelData> levels = new();

    public int workBenchLevel;

    public QuestData questdata = new();

    public DroppedBackpacks droppedBackpacks = new();
    
    /// <summary>
    /// False both when levels is null and when it is empty, so callers can test it without a
    /// separate null check.
    /// </summary>
    public bool HasLevelData => levels != null && levels.Count > 0;

    //Constructor that creates the save file.
    public SaveFile(int index, string v, string world)
    {
        // The world name doubles as the file name, so two files created for the same world get the
        // same fileName.
        fileName = world;

        //store current version
        versionAtCreation = version = v;

        // After this, every build-settings index is turned into a scene name and offered to
        // CreateLevelDataForScene, which drops menu-type names and duplicates; scenes MainMenu,
        // IslandScene and Credits leave a single entry, IslandScene.
        worldName = world;

        // spawn level data for each scene so the autosave works properly 
        for (int i = 0; i < UnityEngine.SceneManagement.SceneManager.sceneCountInBuildSettings; ++i)
        { CreateLevelDataForScene(GetUnloadedSceneName(i)); }

        // Prints the default starting scene index, since the constructor never assigns scene.
        Debug.LogFormat("New file: {0} | Starting Scene = {1}", fileName, scene.ToString());
    }
   
    //save game data for level copied to savefile
    public void CreateLevelDataForScene(string levelName)
    { if (!levels.ContainsKey(levelName) && ValidSceneName(levelName) == true) { levels.Add(levelName, new LevelData()); } }
    /// <summary>
    /// Turns a build index into a bare scene name without loading the scene, by stripping folder
    /// and extension from its path: Assets/Scenes/IslandScene.unity gives IslandScene.
    /// </summary>
    public static string GetUnloadedSceneName(int sceneIndex) => Path.GetFileNameWithoutExtension(UnityEngine.SceneManagement.SceneUtility.GetScenePathByBuildIndex(sceneIndex));

    /// <summary>
    /// Rejects any name containing Menu, Load, Credits or Intro anywhere in it, case-sensitively,
    /// so MainMenu and Loading fail while IslandScene passes; a null name throws on Contains.
    /// </summary>
    public static bool ValidSceneName(string levelName)
    { string[] tests = new string[]{"Menu", "Load", "Credits", "Intro"}; foreach (string test in tests) { if (levelName.Contains(test)) { return false; } } return true; }
    /// <summary>
    /// Produces a log string of the file name and its level keys in dictionary enumeration order,
    /// such as World1: [IslandScene|Cave].
    /// </summary>
    public override string ToString()
    {
        string saveString = fileName + ": [";
        foreach (string loadedLevelName in levels.Keys) 
        {
            saveString += string.Format("{0}|", loadedLevelName);	//String + []
        }
        // Strips the separator left after the last name; with no levels there is nothing to trim
        // and the result is fileName: [].
        saveString = saveString.TrimEnd('|');
        saveString += "]";
        return saveString;
    }
}

/// <summary>
/// Per-scene state, one instance per entry in SaveFile.levels. Most world objects are keyed by
/// SerializableVector3 position, so a saved entry is only found again when the object sits at
/// exactly the same coordinates.
/// </summary>
[Serializable]
public class LevelData
{
    //timelevelexited
    public TimeData timeLevelExited = new(0, 0, 0, 7.4f); //year, month, day, hour
    
    public TimeSpan levelExitTime;
    
    //Prefab constructs
    public HashSet<SerializableVector3> prePlacedBuildings = new();

    // This saves all placed objects
    public List<BuildingSaveData> builtStructures = new();

    //Resource positions
    public WorldResourceData worldResourceData = new();

    //List of all destroyed structures that have been repaired
    public RestoredStructureData restoredStrucures = new();

    //Player crop data
    public PlayerCrops playerCrops = new(new List<PlantSaveData>());

    //Weapon display rack save data
    public Dictionary<SerializableVector3, DisplayRackData> displayRacks = new();

    //Refinery save data
    public Dictionary<SerializableVector3, RefineryObject> refineries = new();

    //Data on placed signes
    public Dictionary<SerializableVector3, string> signs = new();

    //Bool save state object variables
    public Dictionary<SerializableVector3, bool> boolSaveStateObjects = new();

    //Respanable item timers
    public Dictionary<SerializableVector3, TimeData> respawnTimers = new();

    //Rarity influencing vendors
    public Dictionary<string, VendorInfo> vendors = new();

    // waterDistance
    public Dictionary<SerializableVector3, int> waterTowers = new();

    // Map reveal and placed markers (anchored position, marker type, map size it was placed at)
    public float[] mapAlphas;
    /// <summary>
    /// mapAlphas has no initializer and stays null until assigned, while mapMarkers starts as an
    /// empty list of tuples.
    /// </summary>
    public List<(float x, float y, int type, float mapSize)> mapMarkers = new();
}
/// <summary>
/// Calendar fields are stored 1-based while TimeData is 0-based. time subtracts one from year,
/// month and day, and the TimeData constructor adds one back, so the defaults 1/1/1 give TimeData
/// year 0, month 0, day 0; the hour passes through unchanged.
/// </summary>
[Serializable]
public class GlobalData
{
    public int timeDay = 1;
    public int timeMonth = 1;
    public int timeYear = 1;
    public float timeHour;
    public TimeData time => new(timeYear - 1, timeMonth - 1, timeDay - 1, timeHour);
    /// <summary>
    /// Keeps the 1/1/1 defaults with hour 0.
    /// </summary>
    public GlobalData() { }
    /// <summary>
    /// Expects values already in 1-based form and stores them unchanged.
    /// </summary>
    public GlobalData(int y, int m, int d, float h)
    {
        timeYear = y;
        timeMonth = m;
        timeDay = d;
        timeHour = h;
    }
    public GlobalData(TimeData time)
    {
        timeYear = time.year + 1;
        timeMonth = time.month + 1;
        timeDay = time.day + 1;
        timeHour = time.hour;
    }
}
/// <summary>
/// Player state: position as three separate floats, health and hunger starting at 100, appearance
/// choices as ints, plus equipment, stack and resource dictionaries.
/// </summary>
[Serializable]
public class PlayerData
{
    public int backPackLvl;
    public float posX;
    public float posY;
    public float posZ;
    public float health = 100.0f;
    public float hunger = 100.0f;
    public int hair;
    public int jacket;
    public int shirt;
    public int pants;


    /// <summary>
    /// Six equipped slots, each pairing an item index with its stack count; every slot starts as
    /// (0, 0).
    /// </summary>
    public (int itemIndex, int stackAmount)[] equipedIndexes = new (int itemIndex, int stackAmount)[6];
    /// <summary>
    /// These three start at -1 rather than the int default of 0.
    /// </summary>
    public int primary = -1;
    public int secondary = -1;
    public int backPackItem = -1;
    //these are index values, not itemID's
    public Dictionary<int, string> equipment = new();

    //storing the stack amounts of stackable equipment indexes
    public Dictionary<int, int> stacks = new();

    // Store player resources using string key and int value;
    public Dictionary<string, int> resources = new();

    public PlayerData() { }
}
[Serializable]
public class PlayerStructures
{
    public List<BuildingSaveData> playerBuildings = new();
    /// <summary>
    /// Keeps the list passed in by reference rather than copying it, so later changes to that list
    /// show up here.
    /// </summary>
    public PlayerStructures(List<BuildingSaveData> buildings) { playerBuildings = buildings; }
}
[Serializable]
public class BuildingSaveData
{
    public float x;
    public float y;
    public float z;
    public List<FloorSaveData> savedFloors;
    /// <summary>
    /// Building save data. Will be stored in a list ot track all built structures
    /// </summary>
    public BuildingSaveData(Transform t, bool prePlaced = false)
    {
        x = t.position.x;
        y = t.position.y;
        z = t.position.z;
        // Only the transform's world position is read; floors start as an empty list, never null.
        savedFloors = new List<FloorSaveData>();
    }
}
/// <summary>
/// Groups the constructs and decorations of one floor under its number; both lists start empty.
/// </summary>
[Serializable]
public class FloorSaveData
{
    public int floorNumber;
    public List<PlacedObjectSaveData> savedConstructs = new();
    public List<PlacedObjectSaveData> savedDecorations = new();

    public FloorSaveData(int fNum)
    {
        floorNumber = fNum;
    }
}
[Serializable]
public class PlacedObjectSaveData
{
    public float xPos;
    public float yPos;
    public float zPos;
    public float xRot;
    public float yRot;
    public float zRot;
    public string constructName;
    public string style;
    public string skin;
    public bool prePlaced;
    /// <summary>
    /// Creates a mew serialized version of the placed object passed in
    /// </summary>
    /// <param name="placedObject"></param>
    public PlacedObjectSaveData(PlaceableObject placedObject)
    {
        // Position and rotation are read in world space, rotation as Euler angles in degrees.
        xPos = placedObject.transform.position.x;
        yPos = placedObject.transform.position.y;
        zPos = placedObject.transform.position.z;

        xRot = placedObject.transform.eulerAngles.x;
        yRot = placedObject.transform.eulerAngles.y;
        zRot = placedObject.transform.eulerAngles.z;

        constructName = placedObject.name;
        // currentStyle and currentSkin must both be set, or reading their names throws.
        style = placedObject.currentStyle.name;
        skin = placedObject.currentSkin.name;

        // Extra log written only for objects whose name contains Windmill.
        if (constructName.Contains("Windmill"))
        { Debug.LogFormat("Saving windmill: Style: {0} | Skin: {1}", style, skin); }
    }
}
/// <summary>
/// Gathered-resource state: trees, rocks, gold and reeds keyed by int, other resources keyed by
/// position; activeBottles starts at -1.
/// </summary>
[Serializable]
public class WorldResourceData
{
    //Positions of taken world resources
    public Dictionary<int, ResourceData> trees = new();
    public Dictionary<int, ResourceData> rocks = new();
    public Dictionary<int, ResourceData> gold = new();
    public Dictionary<int, ResourceData> reeds = new();
    public Dictionary<SerializableVector3, ResourceData> resources = new();
    public int activeBottles = -1;


    //Substitute for WRDS, using static IDs rather than int indeces
    public Dictionary<SerializableVector3, List<SerializableVector3>> randomResources = new();
    public Dictionary<SerializableVector3, TimeData> randomResourcesRespawnTimes = new();
}
/// <summary>
/// Pairs an active flag with the time of the last gathering; ToString renders both for logs as
/// Active: False | Last Gathered: followed by the TimeData text.
/// </summary>
[Serializable]
public class ResourceData
{
    public bool isActive;
    public TimeData gatheredTime;
    public ResourceData(TimeData tData, bool b)
    {
        isActive = b;
        gatheredTime = tData;
    }
    public override string ToString()
    { return string.Format("Active: {0} | Last Gathered: {1}", isActive, gatheredTime.ToString()); }
}
[Serializable]
public class RestoredStructureData
{
    public Dictionary<SerializableVector3, bool> structures = new();

}
/// <summary>
/// Plain float copy of a Vector3 that can be serialized and used as a dictionary key; as a key it
/// relies on default field-by-field struct equality, so positions must match exactly.
/// </summary>
[Serializable]
public struct SerializableVector3
{
    public float x, y, z;

    public SerializableVector3(float x, float y, float z)
    {
        this.x = x; this.y = y; this.z = z;
    }
    public SerializableVector3(Vector3 vector) { x = vector.x; y = vector.y; z = vector.z; }

    /// <summary>
    /// Exact float comparison with no tolerance, so 1.0 and 1.0000001 count as different positions.
    /// </summary>
    public bool IsEqualTo(Vector3 vector) { return ((x == vector.x) && y == vector.y && z == vector.z); }
    public bool IsEqualTo(SerializableVector3 serialVector) { return ((x == serialVector.x) && y == serialVector.y && z == serialVector.z); }
    /// <summary>
    /// fmt is applied to each component: F1 on (1, 2.5, 3) gives [X:1.0, Y:2.5, Z:3.0].
    /// </summary>
    public string ToString(string fmt = "") { return string.Format("[X:{0}, Y:{1}, Z:{2}]", x.ToString(fmt), y.ToString(fmt), z.ToString(fmt)); }
    public Vector3 ToVector3() { return new Vector3(x, y, z); }
}
/// <summary>
/// Stores the four raw components; ToQuaternion rebuilds them as they are, with no normalization.
/// </summary>
[Serializable]
public struct SerializableQuaternion
{
    public float x;
    public float y;
    public float z;
    public float w;

    public SerializableQuaternion(float x, float y, float z, float w)
    {
        this.x = x;
        this.y = y;
        this.z = z;
        this.w = w;
    }

    public SerializableQuaternion(Quaternion q)
    {
        x = q.x;
        y = q.y;
        z = q.z;
        w = q.w;
    }
    public Quaternion ToQuaternion()
    {
        return new Quaternion(x, y, z, w);
    }
}
[Serializable]
public class PlayerCrops
{
    //Data on the player's crops
    public Dictionary<SerializableVector3, TimeData> farmPlotWaterTimes = new();
    public Dictionary<SerializableVector3, float> farmWaterLevels = new();
    public List<PlantSaveData> crops = new();
    /// <summary>
    /// Keeps the passed list by reference; the watering dictionaries, keyed by plot position, start
    /// empty.
    /// </summary>
    public PlayerCrops(List<PlantSaveData> c) { crops = c; }
}
[Serializable]
public class PlantSaveData
{
    public string plantName;
    public string zoneName;
    public float x;
    public float y;
    public float z;
    public int stage;
    public TimeData stageStartTime;
    public PlantSaveData(Plant p)
    {
        // Drops the last seven characters of the plant's name, so a 12-character name keeps its
        // first 5; exactly seven leaves an empty name and fewer makes Remove throw.
        int snip = p.name.Length - 7;
        plantName = p.name.Remove(snip);
        //has to be changed for updates with more zones
        zoneName = p.pZone.name;
        // Position is taken from the farm object rather than from the plant itself.
        x = p.farm.transform.position.x;
        y = p.farm.transform.position.y;
        z = p.farm.transform.position.z;
        stage = p.stageNum;
        stageStartTime = p.currentStage.startTime;
    }
}
// Collection of all information that is to be stored in databases outside of levels, that follows the player for the whole game.
[Serializable]
public class DataBaseSaveData
{
    // Dictionary containing all the unlocked weapons and their details.
    public Dictionary<string, WeaponDBInfo> savedWeapons = new();
    public Dictionary<string, bool> savedConstructs = new();
    public Dictionary<CosmeticType, CosmeticSaveData[]> savedCosmetics = new();
    public Dictionary<string, bool> tutorialPrompts = new();

    /// <summary>
    /// Logs each weapon key with its WeaponDBInfo, which appears through that type's own ToString.
    /// </summary>
    public void PrintAllSavedWeapons()
    {
        foreach (KeyValuePair<string, WeaponDBInfo> wpn in savedWeapons)
        { Debug.LogFormat("[{0} | Unlocked = {1}]", wpn.Key, wpn.Value); }
    }

    /// <summary>
    /// Logs every key, including keys whose value is false.
    /// </summary>
    public void PrintAllSavedConstructs()
    {
        foreach (string s in savedConstructs.Keys)
        { Debug.LogFormat("Player has unlocked {0} building part", s); }
    }
}
[Serializable]
public class CosmeticSaveData
{
    public bool styleUnlock;

    /// <summary>
    /// Starts as an empty array rather than null, so it can be iterated straight away.
    /// </summary>
    public bool[] skinUnlocks = new bool[0];
}

[Serializable]
public class RandomResourceControllerSaveData
{
    //Position of the controller
    public SerializableVector3 ID;
    //Taken spawning points
    public List<SerializableVector3> takenPositions = new();

    public RandomResourceControllerSaveData(SerializableVector3 id, List<SerializableVector3> list)
    {
        ID = id;
        // Keeps the passed list by reference, not a copy.
        takenPositions = list;
    }
}

/// <summary>
/// Snapshot of one refinery. Each Save method discards its previous list and rebuilds it with one
/// RefineryFIO per element of the array it is given.
/// </summary>
[Serializable]
public class RefineryObject
{
    public SerializableVector3 positionID;
    public bool active;
    public int targetFuel;
    public List<RefineryFIO> fuels;
    public List<RefineryFIO> inputs;
    public List<RefineryFIO> outputs;
    public void SaveFuels(Fuel[] fuelToSave)
    {
        fuels = new List<RefineryFIO>();
        foreach (Fuel fuel in fuelToSave)
        { fuels.Add(new RefineryFIO(fuel.fuelType?.name, fuel.amount, fuel.curBurnTime)); }
    }
    public void SaveInputs(Fuel[] inputsToSave)
    {
        inputs = new List<RefineryFIO>();
        foreach (Fuel input in inputsToSave)
        { inputs.Add(new RefineryFIO(input.fuelType?.name, input.amount, input.curBurnTime)); }

    }
    public void SaveOutputs(Output[] outputsToSave)
    {
        outputs = new List<RefineryFIO>();
        foreach (Output output in outputsToSave)
        { outputs.Add(new RefineryFIO(output.resource?.name, output.curAmount)); }

    }
    public override string ToString()
    {
        string description = string.Format("Refinery: {0} \n", positionID.ToString());
        // fuels, inputs and outputs must all be set and targetFuel must be a valid index into
        // fuels, or this throws.
        description += string.Format("Lit = {0} and burning {1} \n", active, fuels[targetFuel].name);
        foreach (RefineryFIO fuel in fuels)
        { description += string.Format("Fuel: {0} x{1} | BurnTime = {2} \n", fuel.name, fuel.amount, fuel.burnTime); }
        foreach (RefineryFIO input in inputs)
        { description += string.Format("Input: {0} x{1} | BurnTime = {2} \n", input.name, input.amount, input.burnTime); }
        foreach (RefineryFIO output in outputs)
        { description += string.Format("Output: {0} x{1} \n", output.name, output.amount); }
        return description;
    }
}
[Serializable]
public struct RefineryFIO
{
    public string name;
    public float burnTime;
    public int amount;
    /// <summary>
    /// burn defaults to 0, which is how output entries are built.
    /// </summary>
    public RefineryFIO(
        string n,
        int stack,
        float burn = 0f)
    {
        name = n;
        burnTime = burn;
        amount = stack;
    }
}
[Serializable]
public class DisplayRackData
{
    public SerializableVector3 posID;
    /// <summary>
    /// Maps an int key to a string for each display on the rack.
    /// </summary>
    public Dictionary<int, string> displays = new();
}
[Serializable]
public class QuestData
{
    /// <summary>
    /// Quests are kept in three separate lists by kind; each QuestInfo stores its state, board
    /// slot, current step and per-task states as ints.
    /// </summary>
    public List<QuestInfo> sequencedquests = new();
    public List<QuestInfo> standalonequests = new();
    public List<QuestInfo> eventquests = new();
}
[Serializable]
public class QuestInfo
{
    public string questtitle;
    public int iD;
    public int queststate;
    public int boardslot;
    public int currentstep;
    public List<int> taskstates = new();
}

[Serializable]
public class VendorInfo
{
    public Dictionary<VendorItemType, TimeData> groupUnlockTimes = new();
    public VendorInfo(Dictionary<VendorItemType, TimeData> t)
    {
        // Copies the entries into a new dictionary, so later edits to t do not change this record;
        // a null t throws.
        groupUnlockTimes = new Dictionary<VendorItemType, TimeData>(t);
    }
}
