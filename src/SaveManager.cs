/*
 * Finds, upgrades, loads and writes the game's save files, and moves live game state in and out of
 * the active save. On first use the static constructor runs LoadAllFiles, which resets the staging
 * fields and has ManageFolders scan the disk: it renames legacy folders, migrates folders into the
 * per-account base folder, keeps up to maxSaves of the newest "Save_*" folders, drops unreadable
 * or incompatible ones, reads each save and upgrades its data to the current version. Save raises
 * EventHandler save events so listeners fill the static staging fields, copies those fields into
 * activeSave as chosen by a SaveLoadMask, then writes a MAIN and a BACKUP file. LoadSaveFile does
 * the reverse: it copies activeSave into the staging fields and raises load events, and
 * OnLevelFinishedLoading calls it after each gameplay scene loads. saveFiles and saveFolders are
 * parallel lists indexed by currentFileIndex; CreateNewSave and DeleteSave add to or remove from
 * both at the same index.
 */
using Sirenix.Serialization;
using Steamworks;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.SceneManagement;

using Object = UnityEngine.Object;

/// <summary>
/// Manages all players' save files.
/// </summary>
public static class SaveManager
{
	/// <summary>
	/// Gates the per-value logging in the Upgrade* methods; being readonly and false, those
	/// messages stay off unless this initializer is changed.
	/// </summary>
	private static readonly bool upgradeDebug = false;

	/// <summary>
	/// Returned by activeSave when no saves are loaded or currentFileIndex is negative, so readers
	/// of activeSave get an object instead of an index error.
	/// </summary>
	private static SaveFile defaultSave = new SaveFile(0, version, null);

	/// <summary>
	/// Index of current active save file (0-9)
	/// </summary>
	public static int currentFileIndex = -1;

	/// <summary>
	/// Maximum amount of save files the game supports
	/// </summary>
	public static int maxSaves = 10;

	/// <summary>
	/// Keeps track of the play time
	/// </summary>
	public static System.TimeSpan playTime = TimeSpan.Zero;

	/// <summary>
	/// After ManageFolders its null entries are removed, so when every compatible folder reads
	/// back, saveFolders[i] is the folder of saveFiles[i]; DeleteSave relies on that pairing.
	/// </summary>
	public static List<DirectoryInfo> saveFolders = new List<DirectoryInfo>();

	/// <summary>
	/// Deserialized saves, at most maxSaves after a scan; activeSave reads
	/// saveFiles[currentFileIndex].
	/// </summary>
	public static List<SaveFile> saveFiles = new List<SaveFile>();

	private const int DAY_IN_SECONDS = 86400;

	/// <summary>
	/// UpdateGlobalData adds this to the "TotalPlayTime" PlayerPrefs counter and then sets it back
	/// to 0, so each interval is counted only once.
	/// </summary>
	public static int timeSinceLastSave = 0;

	public static bool loadIsSceneChange = false;

	/// <summary>
	/// Mask that OnLevelFinishedLoading passes to LoadSaveFile once a gameplay scene has loaded;
	/// set it before starting the scene load.
	/// </summary>
	public static SaveLoadMask loadMask;

	///////////////////////////////////
	//---     Temporary DATA      ---//
	///////////////////////////////////
	public static GlobalData globalData = new GlobalData();

	/// <summary>
	/// Staging copy of the player. UpdatePlayerData copies chosen fields from here into
	/// activeSave.playerData after OnSavePlayer runs; LoadPlayerData copies them back and then
	/// raises OnLoadPlayer.
	/// </summary>
	public static PlayerData playerData = new PlayerData();

	/// <summary>
	/// Reset to an empty set by LoadAllFiles together with the other staging fields.
	/// </summary>
	public static HashSet<Building> buildings = new HashSet<Building>();

	/// <summary>
	/// UpdateLevel clears this list in place before the building save events and then stores the
	/// same list object in the level data; LoadLevel replaces it with the level's list, so after a
	/// save or a load both refer to one list.
	/// </summary>
	public static List<BuildingSaveData> builtStructures = new List<BuildingSaveData>();

	/// <summary>
	/// LoadQuests sets this from activeSave.questdata before Quest_Manager loads its quests.
	/// </summary>
	public static QuestData questData = new QuestData();

	/// <summary>
	/// Stored into the level after OnSaveResources and read back from the level before
	/// OnLoadResources.
	/// </summary>
	public static WorldResourceData worldResourceData = new WorldResourceData();

	/// <summary>
	/// Stored into the level after OnSaveRestoredStructure and read back before
	/// OnLoadRestoredStructure.
	/// </summary>
	public static RestoredStructureData restoredStrucures = new RestoredStructureData();

	/// <summary>
	/// UpdateLevel replaces this with a new empty instance before OnSavePlants and OnSaveWater, so
	/// crops from an earlier save are not carried into the next one.
	/// </summary>
	public static PlayerCrops playerCrops = new PlayerCrops(new List<PlantSaveData>());

	/// <summary>
	/// MakeDatabaseDictionaries refills this object, and UpdateDatabases then stores this same
	/// object in activeSave.dataBases.
	/// </summary>
	public static DataBaseSaveData dataBases = new DataBaseSaveData();

	/// <summary>
	/// Keyed by position and stored in the level as-is after OnSaveRefineries; LoadLevel replaces
	/// it with the level's dictionary.
	/// </summary>
	public static Dictionary<SerializableVector3, RefineryObject> refineries = new Dictionary<SerializableVector3, RefineryObject>();

	///////////////////////////////
	//---     FILE NAMES      ---//
	///////////////////////////////
	private const string SaveFileMain = "_MAIN";

	/// <summary>
	/// A world named W is written as W_MAIN.len and W_BACKUP.len inside the folder Save_W under
	/// GetBaseSaveFolder.
	/// </summary>
	private const string SaveFileBackup = "_BACKUP";

	/// <summary>
	/// Several file patterns in this class spell ".len" out directly ("*.len", "_MAIN.len"), so
	/// changing the extension means changing those too.
	/// </summary>
	private const string SaveFileExtension = ".len";

	/// <summary>
	/// While true, Save returns at once. It is set by Save's disableFurtherSaves argument and
	/// cleared only when build index 1 finishes loading.
	/// </summary>
	public static bool saveLock = false;

	/// <summary>
	/// Returns true if a save operation is currently in progress
	/// </summary>
	public static bool isSaving { get; private set; } = false;

	///////////////////////////////////
	//---     ACTIVE SAVE DATA    ---//
	///////////////////////////////////
	public static SaveFile activeSave
	{
		// Falls back to defaultSave when nothing is loaded or the index is -1; a non-negative
		// index must still be below saveFiles.Count, because the list indexer throws otherwise.
		get
		{
			if (saveFilesAvailable && currentFileIndex >= 0)
			{
				return saveFiles[currentFileIndex];
			}
			return defaultSave;
		}
	}

	/// <summary>
	/// Build index of the currently active scene
	/// </summary>
	public static int activeSceneIndex
	{
		get
		{
			// Build indices 0, 1 and 2 are treated by SceneIsValid and OnLevelFinishedLoading as
			// scenes outside gameplay.
			return SceneManager.GetActiveScene().buildIndex;
		}
	}

	/// <summary>
	/// Name of the currently active scene
	/// </summary>
	public static string activeSceneName
	{
		get
		{
			return SceneManager.GetActiveScene().name;
		}
	}

	/// <summary>
	/// Determines if any save files are available to load
	/// </summary>
	public static bool saveFilesAvailable
	{
		get
		{
			// A null list and an empty list both count as no saves.
			if (saveFiles != null && saveFiles.Count != 0)
			{
				return true;
			}
			return false;
		}
	}

	public static LevelData activeLevelData
    {
        get 
		{
			// Levels are keyed by scene name, and a scene with no entry yields null instead of
			// throwing; UpdateLevel and LoadLevel also skip such scenes.
			if (!activeSave.levels.ContainsKey(activeSceneName))
			{
				return null;
			}
			return activeSave.levels[activeSceneName];
		}
    }

	public static TimeSpan totalPlayTimeAllSaves
	{
		get
		{
			// Sums play time over every loaded save; with no saves the result is TimeSpan zero.
			TimeSpan result = default(TimeSpan);
			foreach (SaveFile file in saveFiles)
			{
				result = result.Add(file.playTime);
			}
			return result;
		}
	}

	public static TimeData totalInGameTimeAllSaves
	{
		get
		{
			// Starts from the default TimeData and accumulates with TimeData's own + operator.
			TimeData result = default(TimeData);
			foreach (SaveFile file in saveFiles)
			{
				result += file.time;
			}
			return result;
		}
	}

	//------- VERSION ------//
	public static string version
	{
		get
		{
			// Stamped into every save by UpgradeSave and passed to new saves; it must stay in
			// compatibleVersions or files written by this build would be rejected on the next
			// scan.
			return "1.1";
		}
	}

	/// <summary>
	/// The body is empty; calling it is enough to make the static constructor run, because the
	/// first use of any static member runs it.
	/// </summary>
	public static void Init()
	{
	}

	/// <summary>
	/// The error logger is set up before the scan so read and upgrade errors can be logged, and the
	/// list of saves found is logged once the scan is complete.
	/// </summary>
	static SaveManager()
    {
		ErrorLogger.Init();
		LoadAllFiles();
		ErrorLogger.LogAllSaveFiles(SaveManager.saveFiles);
    }

    /// <summary>
    /// Every staging field gets a fresh instance before the rescan, and currentFileIndex goes back
    /// to -1, so activeSave returns defaultSave until a save is picked.
    /// </summary>
    private static void LoadAllFiles()
	{
		globalData = new GlobalData();
		playerData = new PlayerData();
		buildings = new HashSet<Building>();
		builtStructures = new List<BuildingSaveData>();
		worldResourceData = new WorldResourceData();
		restoredStrucures = new RestoredStructureData();
		playerCrops = new PlayerCrops(new List<PlantSaveData>());
		dataBases = new DataBaseSaveData();
		refineries = new Dictionary<SerializableVector3, RefineryObject>();
		saveFiles = new List<SaveFile>();
		ManageFolders();
		currentFileIndex = -1;
	}

	/// <summary>
	/// Each folder is read twice, once by ProcessCompatibility to test it and once here to keep it;
	/// folders set to null by that check read as null and are skipped.
	/// </summary>
	private static void ManageFolders()
	{
		saveFolders = GetValidFolders();
		PrintDirectories(saveFolders);
		ProcessCompatibility(ref saveFolders);
		foreach (DirectoryInfo directory in saveFolders)
		{
			SaveFile saveFromFolder = GetSaveFromFolder(directory);
			// The cap is tested before adding, so at most maxSaves saves are kept even if more
			// folders pass.
			if (saveFiles.Count == maxSaves)
			{
				break;
			}
			if (saveFromFolder != null)
			{
				saveFiles.Add(saveFromFolder);
			}
		}
		// Upgrading happens in memory only; nothing is written back until the next Save of that
		// file.
		foreach (SaveFile saveFile in saveFiles)
		{
			UpgradeSave(saveFile);
		}
		// Removing nulls last keeps the folder list in the same order as saveFiles.
		saveFolders.RemoveAll((DirectoryInfo x) => x == null);
	}

	private static void PrintDirectories(List<DirectoryInfo> directories)
	{
		// Folder names are logged only when showDebugMessages is on.
		if (!showDebugMessages)
		{
			return;
		}
		Debug.Log("----- PRINT FOLDERS -----");
		foreach (DirectoryInfo directoryInfo in directories)
		{
			Debug.LogFormat("Found: {0}", directoryInfo.Name);
		}
	}

	/// <summary>
	/// Returns the folder path where the original Save folders are located
	/// (the application's persistent data path).
	/// </summary>
	internal static string GetOriginalSaveFolder()
	{
		// The legacy root, which holds folders from before per-account folders were used.
		return Application.persistentDataPath;
	}

	internal static string GetBaseSaveFolder()
	{
		// When Steam is running, saves live under persistentDataPath/Steam/<SteamID>, so each
		// Steam account gets its own folder; otherwise the base folder is the legacy root. The
		// path is computed again on every call.
		if (SteamManager.Initialized)
			return Path.Combine(Application.persistentDataPath, "Steam", SteamUser.GetSteamID().ToString());
		else
			return GetOriginalSaveFolder();
	}

	/// <summary>
	/// Runs four phases in order: rename legacy "Save0*" folders, make sure the base folder exists,
	/// migrate "Save*" folders from the legacy root into the base folder, then list the base
	/// folder's "Save_*" folders.
	/// </summary>
	private static List<DirectoryInfo> GetValidFolders()
	{
		if (showDebugMessages)
		{
			Debug.Log("----- GET VALID FOLDERS -----");
		}
		// Checked first because GetDirectories throws on a missing directory.
		if (Directory.Exists(GetOriginalSaveFolder()))
		{
			foreach (DirectoryInfo dir0 in new DirectoryInfo(GetOriginalSaveFolder()).GetDirectories("Save0*"))
			{
				UpgradeFolder(dir0);
			}
		}
		if (!Directory.Exists(GetBaseSaveFolder()))
		{
			Directory.CreateDirectory(GetBaseSaveFolder());
		}
		try
		{
			foreach (DirectoryInfo directory in new DirectoryInfo(GetOriginalSaveFolder()).GetDirectories("Save*"))
			{
				// The source folder is deleted only when the two roots differ; when they are the
				// same, the migrated file is written into the base folder, so that folder must
				// stay.
				MigrateFolder(directory, GetBaseSaveFolder() != GetOriginalSaveFolder());
			}
		}
		catch (IOException ex)
		{
			Debug.LogError("Failed to access original save folder " + GetOriginalSaveFolder() + ": " + ex.Message);
		}
		List<DirectoryInfo> directories = new List<DirectoryInfo>();
		try
		{
			// Sorts by LastWriteTime ascending and then reverses, so the newest folders come
			// first. With 12 folders, the 10 written most recently are kept.
			foreach (DirectoryInfo directory2 in (from x in new DirectoryInfo(GetBaseSaveFolder()).GetDirectories("Save_*")
												 orderby x.LastWriteTime
												 select x).Reverse())
			{
				if (directories.Count >= maxSaves)
				{
					break;
				}
				// Folders whose UpgradeFolder call threw are left on disk but never loaded, and
				// they do not count toward the cap.
				if (!failedUpgradeFolders.Contains(directory2.Name))
				{
					directories.Add(directory2);
				}
			}
		}
		catch (IOException ex)
		{
			Debug.LogError("Failed to access save folder " + GetBaseSaveFolder() + ": " + ex.Message);
		}
		return directories;
	}

	/// <summary>
	/// Carries one folder's main save into the base folder. The save is read, its world name
	/// trimmed, and it is written through WriteSaveToFile, which puts it under
	/// Save_&lt;worldName&gt; in the base folder; backup files are not copied across.
	/// </summary>
	private static void MigrateFolder(DirectoryInfo dir, bool deleteSource = false)
	{
		try
		{
			Debug.Log("Migrating " + dir.Name + " to " + GetBaseSaveFolder());
			foreach (FileInfo fileInfo in dir.GetFiles("*.len"))
			{
				// Only the first file ending in _MAIN.len is migrated; the loop breaks after it.
				if (fileInfo.Name.EndsWith("_MAIN.len"))
				{
					SaveFile saveFile = ReadFile(fileInfo.FullName);
					if (saveFile == null)
					{
						// An unreadable main file ends the migration here, before the source
						// folder could be deleted.
						return;
					}

					// Cleanup save names (remove trailing whitespace)
					string trimmedWorldName = saveFile.worldName.Trim();
					// Records whether the trimmed name differs, which makes the written file a
					// different path from the source file.
					bool renamedSave = false;
					if (trimmedWorldName != saveFile.worldName)
					{
						Debug.Log("MigrateFolder: Fixing save name from '" + saveFile.worldName + "' to '" + trimmedWorldName + "'");
						// Have to set both
						saveFile.fileName = trimmedWorldName;
						saveFile.worldName = trimmedWorldName;
						renamedSave = true;
					}

					// The target folder comes from worldName. For example, worldName "Farm "
					// becomes "Farm", and the file is written as Save_Farm/Farm_MAIN.len under the
					// base folder.
					WriteSaveToFile(saveFile, saveFile.worldName + SaveFileMain);

					// Only need to delete the old save IF we renamed the save
					// Other wise the new and old save file paths will be the same
					// so writing the new one will "replace" the old one.
					if (renamedSave)
					{
						File.Delete(fileInfo.FullName);
					}
					break;
				}
			}
			// A folder with no _MAIN.len file also reaches this point, and with deleteSource set
			// it is removed together with everything inside it.
			if (deleteSource)
			{
				Directory.Delete(dir.FullName, true);
			}
		}
		catch (IOException ex)
		{
			Debug.LogError("Failed to migrate " + dir.Name + " to platform save folder. " + ex.Message);
		}
	}

	/// <summary>
	/// Tests each folder by reading its save and replaces the entry with null when the read fails
	/// or the version is not in compatibleVersions. Only failures are logged, and the count of
	/// entries does not change.
	/// </summary>
	private static void ProcessCompatibility(ref List<DirectoryInfo> saves)
	{
		if (showDebugMessages)
		{
			Debug.Log("----- PROCESS COMPATIBILITY -----");
		}
		for (int i = 0; i < saves.Count; i++)
		{
			string name = saves[i].Name;
			string text = "";
			SaveFile saveFromFolder = GetSaveFromFolder(saves[i]);
			// A null save is reported separately from a readable save with an unknown version, so
			// the log shows which case applied.
			if (saveFromFolder == null || (saveFromFolder != null && !FileIsCompatible(saveFromFolder.version)))
			{
				if (saveFromFolder == null)
				{
					text = "FAIL - NULL";
				}
				else
				{
					text = string.Format("FAIL - INCOMPATIBLE: Version = {0}", saveFromFolder.version);
				}
				saves[i] = null;
			}
			else
			{
				text = "SUCCESS";
			}
			if (text != "SUCCESS")
			{
				Debug.LogFormat("{0} = {1}", name, text);
			}
		}
		// TrimExcess only releases unused capacity; the null entries stay until ManageFolders
		// removes them.
		saves.TrimExcess();
	}

	/// <summary>
	/// Handles two folder kinds. For a "Save0" folder, each .len file is renamed after its world
	/// name and the folder is moved to Save_&lt;worldName&gt;. For a "Save_" folder, the main save
	/// is rewritten under its trimmed world name and the old folder is deleted when the name
	/// changed.
	/// </summary>
	private static void UpgradeFolder(DirectoryInfo dir)
	{
		try
		{
			if (showDebugMessages)
			{
				Debug.LogFormat("Upgrading Folder {0}", dir.Name);
			}
			if (dir.Name.StartsWith("Save0"))
			{
				FileInfo[] files = dir.GetFiles("*.len");
				string folderName = "";
				FileInfo[] array = files;
				for (int i = 0; i < array.Length; i++)
				{
					// folderName is overwritten on each call, so the FAIL check and the new folder
					// name both come from the last file in the array.
					UpgradeFile(array[i], dir, out folderName);
				}
				if (folderName == "FAIL")
				{
					return;
				}
				// The new folder sits beside the old one; for example, a Save0 folder whose file
				// has worldName "Farm" becomes Save_Farm. Directory.Move throws if that folder
				// already exists, and the catch below then marks the folder as failed.
				folderName = Path.Combine(dir.Parent.FullName, "Save_" + folderName);
				Directory.Move(dir.FullName, folderName);
				return;
			}
			if (dir.Name.StartsWith("Save_"))
			{
				bool deletedOldSave = false;
				FileInfo[] files2 = dir.GetFiles("*.len");
				for (int i = 0; i < files2.Length; i++)
				{
					if (files2[i].Name.EndsWith("_MAIN.len"))
					{
						SaveFile saveFile = ReadFile(files2[i].FullName);

						// Cleanup save names (remove trailing whitespace)
						string trimmedWorldName = saveFile.worldName.Trim();
						// When the name has nothing to trim, nothing is rewritten and the folder
						// is kept.
						if (trimmedWorldName == saveFile.worldName)
							break;
						Debug.Log("UpgradeFolder: Fixing save name from '" + saveFile.worldName + "' to '" + trimmedWorldName + "'");
						saveFile.worldName = trimmedWorldName;
						WriteSaveToFile(saveFile, saveFile.worldName + SaveFileMain);
						deletedOldSave = true;
						break;
					}
				}
				// The old folder is removed only after the trimmed copy has been written.
				if(deletedOldSave)
					Directory.Delete(dir.FullName, true);
			}
			return;
		}
		catch (Exception ex)
		{
			// Any exception, including one caused by an unreadable main file, adds the folder name
			// to failedUpgradeFolders, so GetValidFolders leaves that folder out for the rest of
			// the session.
			Debug.LogFormat("Folder {0} failed to upgrade due to error: \n {1}", dir.Name, ex);
			if (!failedUpgradeFolders.Contains(dir.Name))
			{
				failedUpgradeFolders.Add(dir.Name);
			}
			return;
		}
	}

	/// <summary>
	/// Renames one legacy file in place after its world name, keeping its role as backup or main.
	/// folderName returns the world name, or "FAIL" when the file cannot be read, has a version
	/// outside compatibleVersions, or throws.
	/// </summary>
	private static void UpgradeFile(FileInfo file, DirectoryInfo dir, out string folderName)
	{
		try
		{
			if (showDebugMessages)
			{
				Debug.LogFormat("Upgrading File {0}", file.Name);
			}
			SaveFile saveFile = ReadFile(file.FullName);
			if (saveFile == null || !compatibleVersions.Contains(saveFile.version))
			{
				folderName = "FAIL";
				Debug.LogFormat("Can't upgrade {0}", dir.Name);
			}
			else
			{
				folderName = saveFile.worldName;
				// A file whose name contains _BACKUP becomes <worldName>_BACKUP.len; any other
				// file becomes <worldName>_MAIN.len. With worldName "Farm", a main file becomes
				// Farm_MAIN.len.
				string destFileName = string.Format("{0}{1}.len", saveFile.worldName, file.Name.Contains(SaveFileBackup) ? SaveFileBackup : SaveFileMain);
				string sourceFileName = file.FullName;
				string sourceFileName2 = Path.Combine(dir.FullName, destFileName);
				// The copy overwrites any file with that name, and the source is deleted only
				// after the copy succeeds.
				File.Copy(sourceFileName, sourceFileName2, true);
				File.Delete(sourceFileName);
			}
		}
		catch (Exception ex)
		{
			folderName = "FAIL";
			Debug.LogFormat("Upgrade File Failed. Skipping File. Failure due to {0}", ex);
		}
	}

	/// <summary>
	/// Runs the version-gated steps on global and per-level data and then stamps the current
	/// version, so the gated steps do not run again the next time the file is loaded.
	/// </summary>
	private static void UpgradeSave(SaveFile file)
	{
		UpgradeGlobalData(file);

		foreach (LevelData lData in file.levels.Values)
        {
			UpgradeLevelInfo(file, lData);
        }

		// Finished upgrading so set the version
		file.version = version;
	}

	/// <summary>
	/// Compares version strings character by character instead of numerically. "1.0" against "1.1"
	/// gives a negative result, so it needs the upgrade; "1.1" against "1.1" gives 0, so it does
	/// not.
	/// </summary>
	private static bool NeedsUpgrade(SaveFile file, string targetVersion)
    {
		return (String.Compare(file.version, targetVersion) < 0);
	}

	/// <summary>
	/// Subtracted from stored non-zero times when a save older than 1.1 is upgraded.
	/// </summary>
	private static readonly TimeData timeDataOffset = new TimeData(1, 1, 1, 0);

    private static TimeData UpgradeTimeData(TimeData td)
    {
		// Zero times are returned unchanged, so a time of zero stays zero after the upgrade.
		if (td != TimeData.zero)
		{
			return td - timeDataOffset;
		}
		else return td;
    }

    /// <summary>
    /// Shifts the saved world clock by timeDataOffset for saves older than 1.1.
    /// </summary>
    private static void UpgradeGlobalData(SaveFile file)
    {
		if (NeedsUpgrade(file, "1.1"))
		{
			if (upgradeDebug)
				Debug.Log(String.Format("[SaveManager] {0}: UpgradeGlobalData from {1} to {2}: Adjusting world time from {3}", 
					file.fileName, file.version,version, file.time));
			file.time = UpgradeTimeData(file.time);
		}
	}

    /// <summary>
    /// The time fields are shifted only for saves older than 1.1, but the calls to the nested
    /// upgrades always run; each of those checks the version itself, except the building pass,
    /// which has no version check.
    /// </summary>
    private static void UpgradeLevelInfo(SaveFile file, LevelData lData)
    {
		if (NeedsUpgrade(file, "1.1"))
		{
			lData.timeLevelExited = UpgradeTimeData(lData.timeLevelExited);

			// Entries are read from a copy so that writing the new values into lData.respawnTimers
			// does not change the dictionary being enumerated.
			Dictionary<SerializableVector3, TimeData> oldRespawnTimers = new Dictionary<SerializableVector3, TimeData>(lData.respawnTimers);
			foreach (var entry in oldRespawnTimers)
            {
				if (upgradeDebug && (entry.Value != TimeData.zero))
					Debug.Log(String.Format("[SaveManager] {0}: UpgradeLevelInfo: Adjusting respawnTimer from {1}", 
						file.fileName, entry.Value));
				lData.respawnTimers[entry.Key] = UpgradeTimeData(entry.Value);
            }
		}

		// Levels without resource data are skipped.
		if (lData.worldResourceData != null)
        {
			UpgradeWorldResourceData(file, lData.worldResourceData);
        }

		foreach (var entry in lData.vendors)
		{
			UpgradeVendor(file, entry.Value);
		}

		UpgradePlayerCrops(file, lData.playerCrops);

		foreach (var entry in lData.builtStructures)
		{
			UpgradeBuilding(file, entry);
		}
	}

    /// <summary>
    /// Shifts the random-resource respawn times and the gatheredTime of each gold, tree, rock and
    /// reed entry for saves older than 1.1.
    /// </summary>
    private static void UpgradeWorldResourceData(SaveFile file, WorldResourceData wData)
    {
		if (NeedsUpgrade(file, "1.1"))
		{
			// This dictionary may be missing; it is copied before the loop because its values are
			// rewritten by key.
			if (wData.randomResourcesRespawnTimes != null)
			{
				Dictionary<SerializableVector3, TimeData> oldRTimers = new Dictionary<SerializableVector3, TimeData>(wData.randomResourcesRespawnTimes);
				foreach (var entry in oldRTimers)
				{
					if (upgradeDebug && (entry.Value != TimeData.zero))
						Debug.Log(String.Format("[SaveManager] {0}: UpgradeWorldResourceData: Adjusting randomResourcesRespawnTime from {1}",
							file.fileName, entry.Value));
					wData.randomResourcesRespawnTimes[entry.Key] = UpgradeTimeData(entry.Value);
				}
			}

            // These values are objects whose gatheredTime field is changed in place, since C#
            // would not compile the assignment on a struct returned by Value; the dictionaries
            // themselves are not changed, so no copy is needed.
            foreach (var entry in wData.gold)
            {
				if (upgradeDebug && (entry.Value.gatheredTime != TimeData.zero))
					Debug.Log(String.Format("[SaveManager] {0}: UpgradeWorldResourceData: Adjusting gold.gatheredTime from {1}",
						file.fileName, entry.Value.gatheredTime));
				entry.Value.gatheredTime = UpgradeTimeData(entry.Value.gatheredTime);
            }

			foreach (var entry in wData.trees)
			{
				if (upgradeDebug && (entry.Value.gatheredTime != TimeData.zero))
					Debug.Log(String.Format("[SaveManager] {0}: UpgradeWorldResourceData: Adjusting trees.gatheredTime from {1}",
						file.fileName, entry.Value.gatheredTime));
				entry.Value.gatheredTime = UpgradeTimeData(entry.Value.gatheredTime);
			}

			foreach (var entry in wData.rocks)
			{
				if (upgradeDebug && (entry.Value.gatheredTime != TimeData.zero))
					Debug.Log(String.Format("[SaveManager] {0}: UpgradeWorldResourceData: Adjusting rocks.gatheredTime from {1}",
						file.fileName, entry.Value.gatheredTime));
				entry.Value.gatheredTime = UpgradeTimeData(entry.Value.gatheredTime);
			}

			foreach (var entry in wData.reeds)
			{
				if (upgradeDebug && (entry.Value.gatheredTime != TimeData.zero))
					Debug.Log(String.Format("[SaveManager] {0}: UpgradeWorldResourceData: Adjusting reeds.gatheredTime from {1}",
						file.fileName, entry.Value.gatheredTime));
				entry.Value.gatheredTime = UpgradeTimeData(entry.Value.gatheredTime);
			}
		}
	}

    /// <summary>
    /// Shifts farm-plot watering times and each crop's stageStartTime for saves older than 1.1.
    /// </summary>
    private static void UpgradePlayerCrops(SaveFile file, PlayerCrops crops)
    {
		if (NeedsUpgrade(file, "1.1"))
		{
			Dictionary<SerializableVector3, TimeData> oldWaterTimes = new Dictionary<SerializableVector3, TimeData>(crops.farmPlotWaterTimes);
			foreach (var entry in oldWaterTimes)
			{
				if (upgradeDebug && (entry.Value != TimeData.zero))
					Debug.Log(String.Format("[SaveManager] {0}: UpgradePlayerCrops: Adjusting farmPlotWaterTime from {1}",
						file.fileName, entry.Value));
				crops.farmPlotWaterTimes[entry.Key] = UpgradeTimeData(entry.Value);
			}

            // Crop entries are changed in place, which C# allows only because the foreach variable
            // is a reference type.
            foreach (var entry in crops.crops)
            {
				if (upgradeDebug && (entry.stageStartTime != TimeData.zero))
					Debug.Log(String.Format("[SaveManager] {0}: UpgradePlayerCrops: Adjusting crops.stageStartTime from {1}",
						file.fileName, entry.stageStartTime));
				entry.stageStartTime = UpgradeTimeData(entry.stageStartTime);
            }
		}
	}

	/// <summary>
	/// Shifts each vendor's per-group unlock time, working from a copy of the dictionary for the
	/// same reason as the other timer dictionaries.
	/// </summary>
	private static void UpgradeVendor(SaveFile file, VendorInfo vendor)
    {
		if (NeedsUpgrade(file, "1.1"))
		{
			Dictionary<VendorItemType, TimeData> oldGroupUnlockTimes = new Dictionary<VendorItemType, TimeData>(vendor.groupUnlockTimes);
			foreach (var entry in oldGroupUnlockTimes)
			{
				if (upgradeDebug && (entry.Value != TimeData.zero))
					Debug.Log(String.Format("[SaveManager] {0}: UpgradeVendor: Adjusting groundUnlockTime from {1}",
						file.fileName, entry.Value));
				vendor.groupUnlockTimes[entry.Key] = UpgradeTimeData(entry.Value);
			}
		}
	}

	/// <summary>
	/// Walks every floor of a building down to its placed constructs; there is no version check at
	/// this level.
	/// </summary>
	private static void UpgradeBuilding(SaveFile file, BuildingSaveData bData)
    {
		foreach (FloorSaveData floor in bData.savedFloors)
        {
			UpgradeFloor(file, floor);
        }
    }

	private static void UpgradeFloor(SaveFile file, FloorSaveData fData)
    {
		foreach (PlacedObjectSaveData con in fData.savedConstructs)
        {
			UpgradeConstruct(file, con);
        }
    }

	/// <summary>
	/// Renames a construct by name, whatever the file version. Once renamed, the name no longer
	/// matches, so running the pass again changes nothing. PlaceConstructs later looks the new name
	/// up in BuildingManager.constructLibrary.
	/// </summary>
	private static void UpgradeConstruct(SaveFile file, PlacedObjectSaveData pData)
    {
		// 1.0 To 1.1
		if (pData.constructName == "Foundation_Farm")
        {
			pData.constructName = "Foundation_Farm_Child";
        }
	}

    /// <summary>
    /// Returns a folder's save, trying the main file and then the backup. The file list is read
    /// once: the first name containing "_MAIN.len" is used, or else the first containing "Save0".
    /// With neither present, null is returned without trying the backup.
    /// </summary>
    private static SaveFile GetSaveFromFolder(DirectoryInfo folder)
    {
		if (folder == null)
        {
			return null;
        }
		List<FileInfo> files = folder.GetFiles().ToList<FileInfo>();
		try
		{
			FileInfo fileInfo = SearchFor(SaveFileMain + ".len", files);
			if (fileInfo == null)
			{
				fileInfo = SearchFor("Save0", files);
			}
			if (fileInfo == null)
			{
				return null;
			}
			// An unreadable main file is turned into an exception so it takes the same backup path
			// as a read error.
			return ReadFile(fileInfo.FullName) ?? throw new IOException(fileInfo.Name + " unreadable");
		}
		catch (Exception ex)
		{
			Debug.LogFormat("Folder {0} going for backup due to exception {1}", folder.Name, ex);
			try
			{
				// Single throws unless exactly one backup file matches; the catch below logs that
				// and the method returns null.
				FileInfo fileInfo2 = (from x in files
									  where x.Name.Contains(SaveFileBackup + ".len")
									  select x).Single<FileInfo>();
				if (fileInfo2 == null)
				{
					return null;
				}
				return ReadFile(fileInfo2.FullName);
			}
			catch (Exception backupError)
			{
				Debug.LogFormat("{1} BACKUP READ ERROR{0}", backupError, folder.Name);
			}
			return null;
		}
	}

	/// <summary>
	/// Matches on a substring of the name and returns the first match in the order GetFiles
	/// produced, or null when nothing matches.
	/// </summary>
	private static FileInfo SearchFor(string pattern, List<FileInfo> files)
	{
		foreach (FileInfo fileInfo in files)
		{
			if (fileInfo.Name.Contains(pattern))
			{
				return fileInfo;
			}
		}
		return null;
	}

	/// <summary>
	/// The versions this build can read. UpgradeFile and FileIsCompatible both test against this
	/// set, and a save whose version is missing from it is dropped during the scan.
	/// </summary>
	public static readonly HashSet<string> compatibleVersions = new HashSet<string>
	{
		"0.2",
		"0.3",
		"0.4",
		"0.5",
		"0.6",
		"1.0",
		"1.1"
	};

	/// <summary>
	/// Used to check if a given save file is compatible
	/// for the current game instance.
	/// </summary>
	public static bool FileIsCompatible(string fileName)
	{
		// Callers pass a save's version string, and only an exact match counts: "1.0" passes,
		// "1.00" does not.
		return compatibleVersions.Contains(fileName);
	}

	//*******************************//
	//---    EVENT LISTENERS      ---//
	//*******************************//
	internal static void OnLevelFinishedLoading(Scene s, LoadSceneMode mode)
	{
		// Build indices 0 to 2 hide the player and load no save. Index 1 also clears saveLock and
		// rescans the disk, so the list shows what was last written and currentFileIndex goes back
		// to -1. Any later scene shows the player, enables the camera, loads the save at
		// currentFileIndex using loadMask, and then raises OnLevelLoaded.
		if (s.buildIndex <= 2)
		{
			if (Singleton<Player>.Instance)
			{
				Singleton<Player>.Instance.gameObject.SetActive(false);
			}
			if (s.buildIndex == 1)
			{
				saveLock = false;
				LoadAllFiles();
			}
			return;
		}
		if (Singleton<Player>.Instance)
		{
			Singleton<Player>.Instance.gameObject.SetActive(true);
		}
		ScreenEffects.EnableVirtualCam(true);
		ScreenEffects.FadeCamera(false, 1f, null);
		LoadSaveFile(currentFileIndex, loadMask);
		EventHandler.OnLevelLoaded();
	}

	//*************************//
	//---    SAVE MANAGER   ---//
	//*************************//
	public static void DeleteSave(int i)
    {
		// Deletes the folder at index i together with its contents, removes entry i from both
		// saveFolders and saveFiles so they stay paired, and raises OnSaveFileDeleted.
		// currentFileIndex is not changed here.
		Debug.LogFormat("Trying to delete folder index {0}", i);
		if (saveFolders[i] == null)
        {
			Debug.LogFormat("Folder {0} is null", i);
        } else
        {
			Debug.LogFormat("Deleting folder: {0} / {1}", i, saveFolders[i].Name);
        }
        new DirectoryInfo(saveFolders[i].FullName);
		saveFolders[i].Delete(true);
		saveFolders.RemoveAt(i);
		saveFiles.RemoveAt(i);
		EventHandler.OnSaveFileDeleted();
	}

	/// <summary>
	/// Sets the current active save file to a specific index
	/// </summary>
	public static void SetActiveSaveFile(int fileNum)
	{
		// The index is not checked; it must be a valid index into saveFiles before activeSave is
		// read.
		currentFileIndex = fileNum;
	}

	/// <summary>
	/// Create a new save and insert it into the save file array.
	/// </summary>
	public static void CreateNewSave(int number, string worldName)
	{
		// Appends a new save and its folder, and makes it active.
		if (saveFiles == null)
		{
			saveFiles = new List<SaveFile>();
		}
		// Just in case this was missed upstream
		worldName = worldName.Trim();
		// The old Count is the index the new save will get; with 3 saves loaded, the new one
		// becomes index 3.
		currentFileIndex = saveFiles.Count;
		saveFiles.Add(new SaveFile(number, version, worldName));
		// GetSaveFileDirectoryName creates Save_<worldName> on disk now, but no save file is
		// written until Save runs. Two saves with the same trimmed name would map to the same
		// folder and files.
		saveFolders.Add(new DirectoryInfo(GetSaveFileDirectoryName(worldName)));
		EventHandler.OnCharacterCreationStart();
	}

	public static void PrintMask(SaveLoadMask mask)
	{
		Debug.LogFormat("Mask: {0}", mask);
		// Checks bits 0 to 10 one at a time; for a mask with bits 0 and 3 set, two flag names are
		// logged.
		for (int i = 0; i < 11; i++)
		{
			SaveLoadMask saveLoadMask = (SaveLoadMask)(1 << i);
			if ((mask & saveLoadMask) != 0)
			{
				Debug.LogFormat("   - Mask contains {0}", saveLoadMask.ToString());
			}
		}
	}

	/// <summary>
	/// Copies live state into activeSave for the sections in saveMask, then writes MAIN and BACKUP.
	/// If any update section throws, nothing is written, so the files on disk keep their last
	/// complete state. isSaving is cleared on every return path after it is set, which keeps a
	/// second Save from starting while one is running.
	/// </summary>
	public static void Save(SaveLoadMask saveMask = SaveLoadMask.All, bool writeToFile = true, bool allowAirborneSave = false, bool disableFurtherSaves = false, string saveSource = "")
	{
		if (saveLock || isSaving)
		{
			return;
		}

		isSaving = true;
		// The lock takes effect for later calls only; the save already in progress still
		// completes.
		saveLock = disableFurtherSaves;
		if (!SceneIsValid(activeSceneIndex))
		{
			// Outside gameplay scenes, only a mask exactly equal to NEW_GAME_SAVE is allowed
			// through; a mask that merely includes it is refused.
			if (saveMask != SaveLoadMask.NEW_GAME_SAVE)
			{
				isSaving = false;
				return;
			}
		}
		if (activeSave == null)
		{
			isSaving = false;
			return;
		}
		ErrorLogger.LogMessage("---------- SAVE ----------", true);
		Debug.Log(("---------- SAVE ----------"));

		if (!string.IsNullOrEmpty(saveSource))
        {
			Debug.LogFormat("Saving from {0}", saveSource);
        }

		// Holds the name of the current section so a failure log shows where the update stopped.
		string step = null;
		try
		{
			step = "GLOBAL";
			if ((saveMask & SaveLoadMask.Global) != 0)
			{
				UpdateGlobalData();
			}
			step = "PLAYER ALL";
			// Composite masks are tested with a bitwise AND, so any overlap enters the section,
			// and the section then checks each of its own flags.
			if ((saveMask & SaveLoadMask.PLAYER_ALL) != 0)
			{
				UpdatePlayerData(saveMask);
			}
			step = "DATABASES";
			if ((saveMask & SaveLoadMask.Databases) != 0)
			{
				UpdateDatabases();
			}
			step = "LEVEL INFO";
			if ((saveMask & SaveLoadMask.LEVEL_INFO) != 0)
			{
				UpdateLevel(saveMask);
			}
			step = "QUESTS";
			if ((saveMask & SaveLoadMask.Quests) != 0)
			{
				UpdateQuestData();
			}
			step = "DROPPED BACKPACKS";
			if ((saveMask & SaveLoadMask.DroppedBackpacks) != 0)
			{
				UpdateDroppedBackpacks();
			}
			step = "STATS";
			// Stats are saved whatever the mask says.
			SaveGameStats();
			step = "UPDATE SUCCESS";
		}
		catch (Exception ex)
		{
			// Any exception that reaches here aborts before the file write, leaving both files on
			// disk unchanged.
			string text = string.Format("SAVE FILE UPDATE ERROR | STEP {1}: {0}", ex, step);
			Debug.Log(text);
			ErrorLogger.LogMessage(text);
			Debug.LogFormat("SKIPPING FILE WRITE", new object[0]);
			ErrorLogger.LogMessage("SKIPPING FILE WRITE");
			Debug.LogFormat("---------- SAVE FAIL ----------", new object[0]);
			ErrorLogger.LogMessage("---------- SAVE FAIL ----------", lineAfter: true);
			ErrorLogger.LogMessage(string.Format("File Update: {0} | {1}", saveSource, ex));
			isSaving = false;
			return;
		}
		// A save whose worldName is null has no folder to write to, so only memory is updated.
		if (writeToFile && activeSave.worldName != null)
		{
			try
			{
				Debug.Log(("- Writing MAIN to File"));
				ErrorLogger.LogMessage("- Writing MAIN to File");
				// MAIN is written before BACKUP inside one try, so if MAIN fails, BACKUP is not
				// rewritten and keeps the previous save.
				WriteSaveToFile(activeSave, string.Format("{0}{1}", activeSave.worldName, SaveFileMain));
				Debug.Log(("- Writing BACKUP to File"));
				ErrorLogger.LogMessage("- Writing BACKUP to File");
				WriteSaveToFile(activeSave, string.Format("{0}{1}", activeSave.worldName, SaveFileBackup));
				if (InventoryUI.Instance)
					InventoryUI.Instance.CreateNotification("Game Saved");
			}
			catch (Exception ex)
			{
				Debug.LogFormat("SAVE WRITE ERROR. NO BACKUP MADE: {0}", ex);
				ErrorLogger.LogMessage("SAVE WRITE ERROR. NO BACKUP MADE: {0}" + ex);
				Debug.LogFormat("Writing over bad save with backup", new object[0]);
				ErrorLogger.LogMessage("Writing over bad save with backup");
				ErrorLogger.LogMessage(string.Format("File Write: {0} | {1}", saveSource, ex));
				if (InventoryUI.Instance)
					InventoryUI.Instance.CreateNotification("Game Save Failed");
			}
		}
		else
		{
			Debug.Log(("No File write requested"));
		}

		// Cleared after the write so a new save can start.
		isSaving = false;
		Debug.Log(("-------- SAVE END --------"));
		ErrorLogger.LogMessage("---------- SAVE END ----------", false, lineAfter: true);
	}

    /// <summary>
    /// Only asks Quest_Manager to save, and only when an instance exists; no quest data is copied
    /// here.
    /// </summary>
    private static void UpdateQuestData()
    {
		if (Quest_Manager._instance)
			Quest_Manager._instance.SaveQuests();
    }

    /// <summary>
    /// Skipped in the scene named "MainMenu"; errors are logged and not rethrown, so a stats
    /// failure never aborts the file write.
    /// </summary>
    private static void SaveGameStats()
    {
		try
		{
			if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "MainMenu")
			{
				StatsManager._instance.SaveStats();
			}
		} catch (Exception e)
        {
			string msg = string.Format("STATS SAVE WARNING: {0}", e);
			Debug.LogFormat(msg, new object[0]);
			ErrorLogger.LogMessage(msg);
		}
		
	}

	/// <summary>
	/// Copies the clock, workbench level and play time into activeSave and raises OnSaveTime. The
	/// PlayerPrefs counter grows by timeSinceLastSave: a stored 3600 plus 120 gives 3720, and
	/// PlayerPrefs.GetInt gives 0 when the key is missing. Errors are caught here, so they never
	/// reach Save's abort path.
	/// </summary>
	private static void UpdateGlobalData()
	{
		try
		{
			TimeData currentTime = TimeData.currentTime;
			activeSave.time = TimeData.currentTime;
			activeSave.workBenchLevel = WorkbenchController.level;
			activeSave.playTime = playTime;
			EventHandler.OnSaveTime();
			PlayerPrefs.SetInt("TotalPlayTime", PlayerPrefs.GetInt("TotalPlayTime") + timeSinceLastSave);
			timeSinceLastSave = 0;
		}
		catch (Exception ex)
		{
			Debug.LogFormat("GLOBAL DATA SAVE WARNING: {0}", ex);
			ErrorLogger.LogMessage(string.Format("GLOBAL DATA SAVE ERROR: {0}", ex));
		}
	}

	/// <summary>
	/// OnSavePlayer is raised before any copy, so anything its handlers write to playerData is what
	/// gets saved. Each section has its own try, so one failed section does not stop the ones after
	/// it.
	/// </summary>
	private static void UpdatePlayerData(SaveLoadMask mask)
	{
		string sequence = "Calling Save Event";
		sequence = "POSITION";
		try
		{
			EventHandler.OnSavePlayer();
			if ((mask & SaveLoadMask.PlayerPos) != 0)
			{
				// Outside gameplay scenes, position and scene are left as they were; the throw is
				// caught and logged below.
				if (!SceneIsValid(activeSceneIndex))
				{
					throw new Exception(string.Format("Scene: {1} - '{0}' is INVALID.", activeSceneName, activeSceneIndex));
				}
				activeSave.scene = activeSceneIndex;
				activeSave.sceneName = activeSceneName;
				activeSave.playerData.posX = playerData.posX;
				activeSave.playerData.posY = playerData.posY;
				activeSave.playerData.posZ = playerData.posZ;
			}
		}
		catch (Exception ex)
		{
			ErrorLogger.LogMessage(string.Format("PLAYER SAVE ERROR: {0} | {1}", sequence, ex));
		}
		sequence = "CLOTHING";
		try
		{
			if ((mask & SaveLoadMask.PlayerClothes) != 0)
			{
				activeSave.playerData.equipedIndexes = playerData.equipedIndexes;
			}
		}
		catch (Exception ex)
		{
			ErrorLogger.LogMessage(string.Format("PLAYER SAVE ERROR: {0} | {1}", sequence, ex));
		}
		sequence = "EQUIPMENT";
		// Each equipment field is copied in its own try, so one failing field does not block the
		// rest.
		if ((mask & SaveLoadMask.PlayerEquipment) != 0)
		{
			try
			{
				activeSave.playerData.equipment = playerData.equipment;
			}
			catch (Exception ex)
			{
				ErrorLogger.LogMessage(string.Format("PLAYER LOAD ERROR: {0} - HOTBAR | {1}", sequence, ex));
			}
			try
			{
				activeSave.playerData.stacks = playerData.stacks;
			}
			catch (Exception ex)
			{
				ErrorLogger.LogMessage(string.Format("PLAYER LOAD ERROR: {0} - STACKS | {1}", sequence, ex));
			}
			try
			{
				activeSave.playerData.primary = playerData.primary;
			}
			catch (Exception ex)
			{
				ErrorLogger.LogMessage(string.Format("PLAYER LOAD ERROR: {0} - PRIMARY | {1}", sequence, ex));
			}
			try
			{
				activeSave.playerData.secondary = playerData.secondary;
			}
			catch (Exception ex)
			{
				ErrorLogger.LogMessage(string.Format("PLAYER LOAD ERROR: {0} - SECONDARY | {1}", sequence, ex));
			}
			try
			{
				activeSave.playerData.backPackItem = playerData.backPackItem;
			}
			catch (Exception ex)
			{
				ErrorLogger.LogMessage(string.Format("PLAYER LOAD ERROR: {0} - BACKPACK ITEM | {1}", sequence, ex));
			}
			try
			{
				activeSave.playerData.backPackLvl = playerData.backPackLvl;
			}
			catch (Exception ex)
			{
				ErrorLogger.LogMessage(string.Format("PLAYER LOAD ERROR: {0} - BACKPACK LVL | {1}", sequence, ex));
			}
			try
			{
				activeSave.playerData.backPackLvl = playerData.backPackLvl;
			}
			catch (Exception ex)
			{
				ErrorLogger.LogMessage(string.Format("PLAYER LOAD ERROR: {0} - BACKPACK LVL | {1}", sequence, ex));
			}
		}
		sequence = "HEALTH";
		try
		{
			if ((mask & SaveLoadMask.PlayerHealth) != 0)
			{
				// Health at or below zero is stored as 1, so a loaded game never starts with no
				// health; for example, -5 becomes 1.
				activeSave.playerData.health = ((playerData.health > 0f) ? playerData.health : 1f);
				activeSave.playerData.hunger = playerData.hunger;
			}
		}
		catch (Exception ex)
		{
			// When this section throws, health and hunger are saved as 100.
			ErrorLogger.LogMessage(string.Format("PLAYER SAVE ERROR: {0} | {1}", sequence, ex));
			activeSave.playerData.health = 100f;
			activeSave.playerData.hunger = 100f;
		}
		sequence = "INVENTORY";
		try
		{
			if ((mask & SaveLoadMask.PlayerInventory) != 0)
			{
				activeSave.playerData.resources = playerData.resources;
			}
		}
		catch (Exception ex)
		{
			ErrorLogger.LogMessage(string.Format("PLAYER SAVE ERROR: {0} | {1}", sequence, ex));
		}
	}

	/// <summary>
	/// Rebuilds the database dictionaries and stores the shared dataBases object in the save; step
	/// is passed by ref so the log names the database that failed.
	/// </summary>
	private static void UpdateDatabases()
	{
		string step = "";
		try
		{
			MakeDatabaseDictionaries(ref step);
			activeSave.dataBases = dataBases;
		}
		catch (Exception ex)
		{
			string text = string.Format("DATABASE {0} SAVE ERROR: {1}", step, ex);
			Debug.LogFormat(text, new object[0]);
			ErrorLogger.LogMessage(text, false);
		}
	}

	/// <summary>
	/// Each dictionary is cleared and refilled, keyed by the key's ToString. Add throws on a
	/// repeated key string; that is caught per entry, so the first entry for a given string is
	/// kept.
	/// </summary>
	private static void MakeDatabaseDictionaries(ref string step)
	{
		step = "WEAPONS";
		dataBases.savedWeapons.Clear();
		foreach (KeyValuePair<ItemProfile, WeaponDBInfo> keyValuePair in DataBase_Manager.WeaponDataBase)
		{
			try
			{
				dataBases.savedWeapons.Add(keyValuePair.Key.ToString(), keyValuePair.Value);
			}
			catch (Exception ex)
			{
				ErrorLogger.LogMessage(ex.ToString(), false);
			}
		}
		step = "CONST/DECO";
		dataBases.savedConstructs.Clear();
		foreach (KeyValuePair<StyleLibrary, bool> construct in DataBase_Manager.ConstructDataBase)
		{
			try
			{
				dataBases.savedConstructs.Add(construct.Key.ToString(), construct.Value);
			}
			catch (Exception ex)
			{
				ErrorLogger.LogMessage(ex.ToString(), false);
			}
		}
		step = "COSMETICS";
		dataBases.savedCosmetics.Clear();
		// The dictionary returned by SaveDatabase replaces the cleared one.
		dataBases.savedCosmetics = DataBase_Manager.CosmeticDataBase.SaveDatabase();
		step = "TUTORIALS";
		dataBases.tutorialPrompts.Clear();
		foreach (string text in DataBase_Manager.TutorialDataBase.prompts.Keys)
		{
			try
			{
				dataBases.tutorialPrompts.Add(text, DataBase_Manager.TutorialDataBase.prompts[text]);
			}
			catch (Exception ex)
			{
				ErrorLogger.LogMessage(ex.ToString(), false);
			}
		}
	}

	/// <summary>
	/// Updates only a level that already exists in the save; a scene without an entry is left out
	/// entirely.
	/// </summary>
	private static void UpdateLevel(SaveLoadMask mask)
	{
		string step = "";
		step = "SCENE VALIDATION";
		if (!activeSave.levels.ContainsKey(activeSceneName))
		{
			return;
		}
		if ((mask & SaveLoadMask.BuiltStructures) != 0)
		{
			step = "BUILT STRUCTURES";
			// After an earlier save or load this is the same list object the level holds, so
			// clearing it also empties the level's list until the save handlers refill it.
			builtStructures.Clear();
			try
			{
				// The save events run in a fixed order, each in its own try so that one failing
				// listener does not skip the rest.
				EventHandler.OnSaveRefineries();
			}
			catch (Exception ex)
			{
				ErrorLogger.LogMessage(ex.ToString(), false);
			}
			try
			{
				EventHandler.OnSaveBuilding();
			}
			catch (Exception ex)
			{
				ErrorLogger.LogMessage(ex.ToString(), false);
			}
			try
			{
				EventHandler.OnSaveDisplayRacks();
			}
			catch (Exception ex)
			{
				ErrorLogger.LogMessage(ex.ToString(), false);
			}
			try
			{
				// A new instance is used so the plant and water handlers fill an empty record; the
				// previous object held by the level is not cleared.
				playerCrops = new PlayerCrops(new List<PlantSaveData>());
			}
			catch (Exception ex)
			{
				ErrorLogger.LogMessage(ex.ToString(), false);
			}
			try
			{
				EventHandler.OnSavePlants();
			}
			catch (Exception ex)
			{
				ErrorLogger.LogMessage(ex.ToString(), false);
			}
			try
			{
				EventHandler.OnSaveWater();
			}
			catch (Exception ex)
			{
				ErrorLogger.LogMessage(ex.ToString(), false);
			}
			try
			{
				activeSave.levels[activeSceneName].builtStructures = builtStructures;
			}
			catch (Exception ex)
			{
				ErrorLogger.LogMessage(ex.ToString(), false);
			}
			try
			{
				activeSave.levels[activeSceneName].playerCrops = playerCrops;
			}
			catch (Exception ex)
			{
				ErrorLogger.LogMessage(ex.ToString(), false);
			}
			try
			{
				activeSave.levels[activeSceneName].refineries = refineries;
			}
			catch (Exception ex)
			{
				ErrorLogger.LogMessage(ex.ToString(), false);
			}
			// Logged only; an empty crop list is still stored.
			if (playerCrops.crops == null || playerCrops.crops.Count == 0)
			{
				Debug.Log(("Did not save any player crops"));
			}
		}
		try
		{
			// Restored structures and natural resources each have their own flag and their own
			// try, and the misc event below runs for every mask.
			if ((mask & SaveLoadMask.RestoredStructures) != 0)
			{
				step = "RESTORED STRUCTURES";
				EventHandler.OnSaveRestoredStructure();
				activeSave.levels[activeSceneName].restoredStrucures = restoredStrucures;
			}
		}
		catch (Exception ex)
		{
			ErrorLogger.LogMessage(string.Format("LEVEL SAVE ERROR: {0} | {1}", step, ex));
		}
		try
		{
			if ((mask & SaveLoadMask.NaturalResources) != 0)
			{
				step = "NATURAL RESOURCES";
				EventHandler.OnSaveResources();
				activeSave.levels[activeSceneName].worldResourceData = worldResourceData;
			}
		}
		catch (Exception ex)
		{
			ErrorLogger.LogMessage(string.Format("LEVEL SAVE ERROR: {0} | {1}", step, ex));
		}
		try
		{
			step = "MISC INFO";
			EventHandler.OnSaveMiscLevelInfo();
		}
		catch (Exception ex)
		{
			ErrorLogger.LogMessage(string.Format("LEVEL SAVE ERROR: {0} | {1}", step, ex));
		}
	}

	/// <summary>
	/// Runs whenever Save's DroppedBackpacks flag is set; errors are logged and not rethrown.
	/// </summary>
	private static void UpdateDroppedBackpacks()
	{
		string step = "";
		try
		{
			step = "DROPPED BACKPACKS";
			activeSave.droppedBackpacks = DroppedBackpackManager.GetBackpacks();
		}
		catch (Exception ex)
		{
			Debug.LogFormat(string.Format("DROPPED BACKPACKS {0} SAVE ERROR: {1}", step, ex), new object[0]);
		}
	}

	/// <summary>
	/// Serializes to &lt;path&gt;.tmp first and moves it into place only after serialization
	/// completes, so a failed write leaves the earlier file untouched. The folder comes from
	/// worldName, not saveName: worldName "Farm" with saveName "Farm_MAIN" writes
	/// Save_Farm/Farm_MAIN.len by way of Farm_MAIN.len.tmp. Errors are logged and rethrown so Save
	/// can report the failure.
	/// </summary>
	public static void WriteSaveToFile(SaveFile saveFile, string saveName)
	{
		try
		{
			string path = Path.Combine(GetSaveFileDirectoryName(saveFile.worldName), saveName + ".len");
			string tempFileName = path + ".tmp";

			BinaryFormatter binaryFormatter = new BinaryFormatter();

			using (FileStream fileStream = File.Create(tempFileName))
			{
				binaryFormatter.Serialize(fileStream, saveFile);
			}

			// File.Move throws when the destination exists, so the old file is deleted first.
			if (File.Exists(path))
			{
				File.Delete(path);
			}
			File.Move(tempFileName, path);
		}
		catch (Exception ex)
		{
			string text = string.Format("FILE WRITE ERROR: {0}", ex);
			Debug.LogFormat(text, new object[0]);
			ErrorLogger.LogMessage(text);
			throw ex;
		}
	}

	/// <summary>
	/// Removes ".len" and "_BACKUP" from the name and adds the "Save_" prefix under the base
	/// folder: "Farm" gives Save_Farm. The directory is created unless the given name contains
	/// _BACKUP.
	/// </summary>
	private static string GetSaveFileDirectoryName(string saveFileName)
	{
		string str = saveFileName.Replace(".len", "");
		str = str.Replace(SaveFileBackup, "");
		string text = Path.Combine(GetBaseSaveFolder(), "Save_" + str);
		try
		{
			if (!Directory.Exists(text) && !saveFileName.Contains(SaveFileBackup))
			{
				Directory.CreateDirectory(text);
			}
			return text;
		}
		catch (Exception ex)
		{
			Debug.LogFormat("SAVE FILE DIRECTORY ERROR: {0}", new object[]
			{
				ex
			});
			throw ex;
		}
	}

	/// <summary>
	/// Returns null when the file is missing or when opening or deserializing throws; read errors
	/// are logged, not rethrown.
	/// </summary>
	private static SaveFile ReadFile(string path)
	{
		try
		{
			if (File.Exists(path))
			{
				BinaryFormatter binaryFormatter = new BinaryFormatter();
				using FileStream fileStream = File.Open(path, FileMode.Open);
				return (SaveFile)binaryFormatter.Deserialize(fileStream);
			}
		}
		catch (Exception ex)
		{
			Debug.LogFormat("FILE READ ERROR: {0}", new object[]
			{
				ex
			});
		}
		return null;
	}

	/// <summary>
	/// Does nothing when no saves are loaded. currentFileIndex is set first so every section reads
	/// the target save through activeSave. Sections run in the same order as Save; LoadDatabases
	/// rethrows, so a database failure skips the level, quest and backpack sections.
	/// </summary>
	public static void LoadSaveFile(int targetSave, SaveLoadMask loadMask = SaveLoadMask.All)
	{
		if (saveFiles == null || saveFiles.Count == 0)
		{
			return;
		}
		Debug.Log(("---------- LOAD ----------"));
		currentFileIndex = targetSave;
		if ((loadMask & SaveLoadMask.Global) != 0)
		{
			LoadGlobalData();
		}
		if ((loadMask & SaveLoadMask.PLAYER_ALL) != 0)
		{
			LoadPlayerData(loadMask);
		}
		if ((loadMask & SaveLoadMask.Databases) != 0)
		{
			LoadDatabases();
		}
		if ((loadMask & SaveLoadMask.LEVEL_INFO) != 0)
		{
			LoadLevel(loadMask);
		}
		if ((loadMask & SaveLoadMask.Quests) != 0)
		{
			LoadQuests();
		}
		if ((loadMask & SaveLoadMask.DroppedBackpacks) != 0)
		{
			LoadDroppedBackpacks();
		}
		Debug.Log(("-------- LOAD END --------"));
	}

    /// <summary>
    /// Passes the saved backpacks to DroppedBackpackManager; errors are logged and not rethrown.
    /// </summary>
    private static void LoadDroppedBackpacks()
    {
        try
        {
			DroppedBackpackManager.SetBackpacks(activeSave.droppedBackpacks);
		} catch (Exception ex)
        {
			Debug.LogErrorFormat("QUEST LOAD ERROR: {0}", ex);
        }
    }

    /// <summary>
    /// questData is set before Quest_Manager.LoadQuests runs; when no manager exists, only
    /// questData changes.
    /// </summary>
    private static void LoadQuests()
    {
        try
        {
			questData = activeSave.questdata;
			if (Quest_Manager._instance)
				Quest_Manager._instance.LoadQuests();
        } catch (Exception ex)
        {
			Debug.LogErrorFormat("QUEST LOAD ERROR: {0}", ex);
        }
    }

    /// <summary>
    /// OnLoadTime is raised after the clock, workbench level and play time are set, so its
    /// listeners see the loaded values.
    /// </summary>
    private static void LoadGlobalData()
	{
		try
		{
			globalData = new GlobalData(activeSave.time);
			WorkbenchController.level = activeSave.workBenchLevel;
			playTime = activeSave.playTime;
			EventHandler.OnLoadTime();
		}
		catch (Exception ex)
		{
			Debug.LogFormat("GLOBAL DATA LOAD ERROR: {0}", new object[]
			{
				ex
			});
		}
	}

	/// <summary>
	/// Copies the player sections named in the mask into playerData and then raises OnLoadPlayer.
	/// The event fires even when a section failed, so listeners get whatever was copied.
	/// </summary>
	private static void LoadPlayerData(SaveLoadMask mask)
	{
		string step = "";
		if ((mask & SaveLoadMask.PlayerPos) != 0)
		{
			LoadPlayerPosition();
		}
		if ((mask & SaveLoadMask.PlayerClothes) != 0)
		{
			step = "CLOTHES";
			playerData.equipedIndexes = activeSave.playerData.equipedIndexes;
		}
		try
		{
			if ((mask & SaveLoadMask.PlayerEquipment) != 0)
			{
				step = "EQUIPMENT";
				playerData.equipment = activeSave.playerData.equipment;
				playerData.stacks = activeSave.playerData.stacks;
				playerData.primary = activeSave.playerData.primary;
				playerData.secondary = activeSave.playerData.secondary;
				playerData.backPackItem = activeSave.playerData.backPackItem;
				playerData.backPackLvl = activeSave.playerData.backPackLvl;
			}
		}
		catch (Exception ex)
		{
			Debug.LogErrorFormat("Player Load Error: {0}", new object[]
			{
				step
			});
			Debug.LogError(ex);
		}
		try
		{
			if ((mask & SaveLoadMask.PlayerHealth) != 0)
			{
				step = "HEALTH";
				playerData.health = activeSave.playerData.health;
				playerData.hunger = activeSave.playerData.hunger;
			}
		}
		catch (Exception ex)
		{
			Debug.LogErrorFormat("Player Load Error: {0}", new object[]
			{
				step
			});
			Debug.LogError(ex);
		}
		try
		{
			if ((mask & SaveLoadMask.PlayerInventory) != 0)
			{
				step = "INVENTORY";
				playerData.resources = activeSave.playerData.resources;
			}
		}
		catch (Exception ex)
		{
			Debug.LogErrorFormat("Player Load Error: {0}", new object[]
			{
				step
			});
			Debug.LogError(ex);
		}
		step = "EVENT CALL";
		EventHandler.OnLoadPlayer();
	}

	/// <summary>
	/// Copies only the saved coordinates into playerData; failures are logged.
	/// </summary>
	private static void LoadPlayerPosition()
	{
		try
		{
			playerData.posX = activeSave.playerData.posX;
			playerData.posY = activeSave.playerData.posY;
			playerData.posZ = activeSave.playerData.posZ;
		}
		catch (Exception ex)
		{
			Debug.LogErrorFormat("Player Load Error: POSITION", new object[0]);
			Debug.LogError(ex);
		}
	}

	/// <summary>
	/// Copies saved clothing indexes into playerData, logging instead of rethrowing on failure.
	/// </summary>
	private static void LoadPlayerClothes()
	{
		try
		{
			playerData.equipedIndexes = activeSave.playerData.equipedIndexes;
		}
		catch (Exception ex)
		{
			Debug.LogErrorFormat("Player Load Error: CLOTHES", new object[0]);
			Debug.LogError(ex);
		}
	}

	/// <summary>
	/// dataBases becomes the same object the save holds, then OnLoadDataBase runs. Errors are
	/// rethrown after logging and end LoadSaveFile early.
	/// </summary>
	private static void LoadDatabases()
	{
		try
		{
			dataBases = activeSave.dataBases;
			EventHandler.OnLoadDataBase();
		}
		catch (Exception ex)
		{
			Debug.LogFormat("DATABASE LOAD ERROR: {0}", new object[]
			{
				ex
			});
			throw ex;
		}
	}

	/// <summary>
	/// Skips scenes with no saved level. Structures, refineries and crops are taken from the level
	/// first, then buildings are rebuilt, the structure events raised and plants restored in that
	/// order. The staging fields then share objects with the level data.
	/// </summary>
	private static void LoadLevel(SaveLoadMask mask)
	{
		string step = "";
		step = "SCENE VALIDATION";
		if (!activeSave.levels.ContainsKey(activeSceneName))
		{
			return;
		}
		try
		{
			if ((mask & SaveLoadMask.BuiltStructures) != 0)
			{
				step = "BUILT STRUCTURES";
				builtStructures = activeSave.levels[activeSceneName].builtStructures;
				refineries = activeSave.levels[activeSceneName].refineries;
				playerCrops = activeSave.levels[activeSceneName].playerCrops;
				// Sets the list in a PlayerStructures object for the rebuild.
				RebuildStructuresFromData(new PlayerStructures(builtStructures));
				CallBuiltStructureEventsAndLogErrors();
				Replant();
			}
		}
		catch (Exception ex)
		{
			Debug.LogErrorFormat("Error at step: {0}", new object[]
			{
				step
			});
			Debug.LogError(ex);
		}
		try
		{
			if ((mask & SaveLoadMask.RestoredStructures) != 0)
			{
				step = "RESTORED STRUCTURES";
				restoredStrucures = activeSave.levels[activeSceneName].restoredStrucures;
				try
				{
					EventHandler.OnLoadRestoredStructure();
				}
				catch (Exception ex)
				{
					Debug.LogErrorFormat("OnLoadRestoredStructure Fails: {0}", new object[]
					{
						ex
					});
				}
			}
		}
		catch (Exception ex)
		{
			Debug.LogErrorFormat("Error at step: {0}", new object[]
			{
				step
			});
			Debug.LogError(ex);
		}
		try
		{
			if ((mask & SaveLoadMask.NaturalResources) != 0)
			{
				step = "NATURAL RESOURCES";
				worldResourceData = activeSave.levels[activeSceneName].worldResourceData;
				try
				{
					EventHandler.OnLoadResources();
				}
				catch (Exception ex)
				{
					Debug.LogErrorFormat("OnLoadResources Fails: {0}", new object[]
					{
						ex
					});
				}
			}
		}
		catch (Exception ex)
		{
			Debug.LogErrorFormat("Error at step: {0}", new object[]
			{
				step
			});
			Debug.LogError(ex);
		}
		step = "MISC LOAD EVENT";
		try
		{
			EventHandler.OnLoadMiscLevelInfo();
		}
		catch (Exception ex)
		{
			Debug.LogErrorFormat("OnLoadMiscLevelInfo Fails: {0}", new object[]
			{
				ex
			});
		}
	}

	/// <summary>
	/// Raises the water, display rack, refinery and after-building load events in that order, each
	/// in its own try so one failure does not skip the others.
	/// </summary>
	private static void CallBuiltStructureEventsAndLogErrors()
	{
		try
		{
			EventHandler.OnLoadWater();
		}
		catch (Exception ex)
		{
			Debug.LogErrorFormat("OnLoadWater Fails: {0}", new object[]
			{
				ex
			});
		}
		try
		{
			EventHandler.OnLoadDisplayRacks();
		}
		catch (Exception ex)
		{
			Debug.LogErrorFormat("OnLoadDisplayRacks Fails: {0}", new object[]
			{
				ex
			});
		}
		try
		{
			EventHandler.OnLoadRefineries();
		}
		catch (Exception ex)
		{
			Debug.LogErrorFormat("OnLoadRefineries Fails: {0}", new object[]
			{
				ex
			});
		}
		try
		{
			EventHandler.OnAfterBuildingLoad();
		}
		catch (Exception ex)
		{
			Debug.LogErrorFormat("OnAfterBuildingLoad Fails: {0}", new object[]
			{
				ex
			});
		}
	}

	/// <summary>
	/// Does nothing for null or empty data. OnPrePlacedCheck runs first; then each building is
	/// created empty at its saved position, and on each floor constructs are placed before
	/// decorations. Foundation.OnFoundationCleanup runs once after all buildings. Placement errors
	/// are caught per object, while other errors stop the remaining buildings and are logged with
	/// step and culprit.
	/// </summary>
	private static void RebuildStructuresFromData(PlayerStructures builtStrucutres)
	{
		string step = "";
		string culprit = "none";
		try
		{
			step = "VALIDATION";
			if (builtStrucutres != null)
			{
				if (builtStrucutres.playerBuildings.Count != 0)
				{
					step = "PRE CHECK";
					try
					{
						EventHandler.OnPrePlacedCheck();
					}
					catch (Exception ex)
					{
						Debug.LogErrorFormat("OnPrePlacedCheck Fails: {0}", new object[]
						{
							ex
						});
					}
					step = "BUILDING LOOP";
					int buildingIndex = 0;
					foreach (BuildingSaveData buildingSaveData in builtStrucutres.playerBuildings)
					{
						culprit = "BUILDING" + buildingIndex.ToString();
						Building b = BuildingManager.MakeEmptyBuilding(new Vector3(buildingSaveData.x, buildingSaveData.y, buildingSaveData.z));
						step = "FLOOR LOOP";
						int floorIndex = 0;
						foreach (FloorSaveData floorSaveData in buildingSaveData.savedFloors)
						{
							step = "FLOOR" + floorIndex.ToString();
							foreach (PlacedObjectSaveData cData in floorSaveData.savedConstructs)
							{
								culprit = cData.constructName;
								PlaceConstructs(cData, b, floorSaveData.floorNumber);
							}
							foreach (PlacedObjectSaveData dData in floorSaveData.savedDecorations)
							{
								culprit = dData.constructName;
								PlaceDecorations(dData, b, floorSaveData.floorNumber);
							}
							floorIndex++;
						}
						buildingIndex++;
					}
					Foundation.OnFoundationCleanup();
				}
			}
		}
		catch (Exception ex)
		{
			Debug.LogFormat("REBUILD STRUCTURE {0} | CULPRIT: {1} | ERROR: {2}", new object[]
			{
				step,
				culprit,
				ex
			});
			Debug.Log(ex);
		}
	}

	/// <summary>
	/// Looks up the prefab by constructName; a name missing from constructLibrary throws, is
	/// logged, and that construct is skipped. The saved coordinates and Euler angles are passed
	/// straight to Instantiate.
	/// </summary>
	public static void PlaceConstructs(PlacedObjectSaveData cData, Building b, int floorNumber)
	{
		string step = "";
		try
		{
			step = "READING TRANSFORM";
			Vector3 localPosition = new Vector3(cData.xPos, cData.yPos, cData.zPos);
			Quaternion localRotation = Quaternion.Euler(new Vector3(cData.xRot, cData.yRot, cData.zRot));
			step = "INSTANTIATING";
			Construct construct = Object.Instantiate<Construct>(BuildingManager.constructLibrary[cData.constructName], localPosition, localRotation);
			step = "GETTING STYLE";
			Style style = construct.styleLibrary.GetStyle(cData.style, true);
			step = "GETTING SKIN";
			Skin skin = style.GetSkin(cData.skin, true);

			if (cData.constructName.Contains("Windmill"))
			{
				Debug.LogFormat("C: {0} = [Style: {1} | Skin: {2}]", cData.constructName, cData.style, cData.skin);
			}

			step = "SETTING STYLE & SKIN";
			construct.currentStyle = style;
			construct.currentSkin = skin;
			step = "SETTING NAME " + cData.constructName;
			// Instantiate adds "(Clone)" to the object name; resetting it keeps the name equal to
			// the library key used when the object is saved and loaded again.
			construct.name = cData.constructName;
			step = "ADDING TO FLOOR " + floorNumber.ToString();
			b.AddToFloor(floorNumber, construct, false);
		}
		catch (Exception ex)
		{
			Debug.LogFormat("CONSTRACT SPAWN {0} ERROR: {1}", new object[]
			{
				step,
				ex
			});
		}
	}

	/// <summary>
	/// Works like PlaceConstructs but uses decorationLibrary and adds the object with
	/// AddDecorationToFloor.
	/// </summary>
	public static void PlaceDecorations(PlacedObjectSaveData dData, Building b, int floorNumber)
	{
		string step = "";
		try
		{
			step = "READING TRANSFORM";
			Vector3 localPosition = new Vector3(dData.xPos, dData.yPos, dData.zPos);
			Quaternion localRotation = Quaternion.Euler(new Vector3(dData.xRot, dData.yRot, dData.zRot));
			step = "INSTANTIATING";
			Decoration decoration = Object.Instantiate<Decoration>(BuildingManager.decorationLibrary[dData.constructName], localPosition, localRotation);
			step = "GETTING STYLE";
			Style style = decoration.styleLibrary.GetStyle(dData.style, true);
			step = "GETTING SKIN";
			Skin skin = style.GetSkin(dData.skin, true);
			step = "SETTING STYLE & SKIN";
			decoration.currentStyle = style;
			decoration.currentSkin = skin;
			step = "SETTING NAME " + dData.constructName;
			decoration.name = dData.constructName;

			if (dData.constructName.Contains("Windmill"))
			{
				Debug.LogFormat("C: {0} = [Style: {1} | Skin: {2}]", dData.constructName, dData.style, dData.skin);
			}

			step = "ADDING TO FLOOR " + floorNumber.ToString();
			b.AddDecorationToFloor(floorNumber, decoration, false);
		}
		catch (Exception ex)
		{
			Debug.LogFormat("DECORATION SPAWN {0} ERROR: {1}", new object[]
			{
				step,
				ex
			});
		}
	}

	/// <summary>
	/// Each plant is passed to OnLoadPlants in its own try, so one failing plant is logged by name
	/// and the rest still load.
	/// </summary>
	private static void Replant()
	{
		string text = "";
		if (playerCrops.crops == null || playerCrops.crops.Count == 0)
		{
			Debug.Log(("NO CROPS TO LOAD"));
		}
		foreach (PlantSaveData plantSaveData in playerCrops.crops)
		{
			try
			{
				text = plantSaveData.plantName;
				EventHandler.OnLoadPlants(plantSaveData);
			}
			catch (Exception ex)
			{
				Debug.LogErrorFormat("Loading Plant Error: {0}", new object[]
				{
					text
				});
				Debug.LogError(ex);
			}
		}
	}

	private static void WriteBuildingToFile(Building b)
	{
		StreamWriter streamWriter = new StreamWriter(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), true);
		streamWriter.WriteLine(b.ToString());
		streamWriter.Close();
	}

	/// <summary>
	/// Logs each random-resource key with two decimals, followed by the positions listed under it.
	/// </summary>
	private static void PrintRandomResourceIDs()
	{
		foreach (KeyValuePair<SerializableVector3, List<SerializableVector3>> keyValuePair in worldResourceData.randomResources)
		{
			Debug.LogFormat("---- Ojects at ID: {0} ----", keyValuePair.Key.ToString("F2"));
			foreach (SerializableVector3 serializableVector in keyValuePair.Value)
			{
				Debug.LogFormat("Contans ID: {0}", serializableVector);
			}
		}
	}

	/// <summary>
	/// Build indices 0 and 1 are never valid; index 2 is invalid unless includeLoadingScreen is
	/// false. With the default, index 2 gives false and index 3 gives true.
	/// </summary>
	public static bool SceneIsValid(int sceneIndex, bool includeLoadingScreen = true)
	{
		return sceneIndex != 0 && sceneIndex != 1 && (!includeLoadingScreen || sceneIndex != 2);
	}

	/// <summary>
	/// Applies the same rule by name: IntroScreen and MainMenu are never valid, and LoadingScreen
	/// is invalid unless includeLoadingScreen is false.
	/// </summary>
	public static bool SceneIsValid(string sceneName, bool includeLoadingScreen = true)
	{
		return sceneName != "IntroScreen" && sceneName != "MainMenu" && (!includeLoadingScreen || !(sceneName == "LoadingScreen"));
	}

	/// <summary>
	/// Turns on the folder scan and upgrade logs.
	/// </summary>
	private static bool showDebugMessages = false;

	/// <summary>
	/// Folder names are only ever added here and LoadAllFiles does not clear the list, so a folder
	/// that failed its upgrade is skipped by every rescan in the same session.
	/// </summary>
	private static List<string> failedUpgradeFolders = new List<string>();
}
