/*
 * Keeps scene-wide game state tied to a sky dome: it reads and writes the in-game date and hour,
 * fires day and night events, sends a periodic occlusion angle, and counts play time once a
 * second. A static hook registered before the first scene listens for scene loads. When the
 * singleton exists and SaveManager accepts the scene, LevelWasLoaded refreshes scene references,
 * restores the time stored before leaving, may save, and fades audio back up. Leaving a scene goes
 * through LoadScene, which stops audio, fades the camera, records time and save data, then
 * switches to "LoadingScreen" a second later. Time values move to and from SaveManager.globalData
 * through the SaveTime and LoadTime events.
 */
using Cinemachine;
using GarneZo.Audio;
using Stem;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using TOD;
using Steamworks;
using Gamekit3D;
using static UnityEngine.Debug;

/// <summary>
/// The Singleton base decides which instance survives; Awake below returns early on any copy that
/// is not Instance.
/// </summary>
public class GameManager : Singleton<GameManager>
{
	public TrackPlayer carryOverPlayer;
	/// <summary>
	/// Index passed to SaveManager.LoadSaveFile by LoadSaveFile.
	/// </summary>
	public int LevelToLoad = 0;

	#region Time Variables
	[Header("Scene Components")]
	public TOD_Sky skyDome;
	public TOD_Time skyTime;
	#endregion
	
	#region Loading Variables
	private int sceneToLoad;
	/// <summary>
	/// Captured in Start so Update can undo the speed-up applied by Sleep.
	/// </summary>
	private float originalDayLength;
	#endregion

	#region Music Variables
	[MusicPlayerID] public ID musicPlayer;
	[MusicPlayerID] public ID ambiencePlayer;
	[MusicPlayerID] public ID windPlayer; 
	[PlaylistID] public ID ambiencePlaylist; 
	[SoundID] public ID levelJingle;
	[Header("Level Audio Settings")]
	public float volumeFadeOutSpeed = 1f;
	#endregion

	#region Scene Prop Data
	[Header("Scene Components")]
	public Terrain[] activeTerrains;
	public NGSS_Directional mainLight;
	#endregion

	#region Unity Events

	/// <summary>
	/// Called at the beginning of nightfall
	/// </summary>
	public UnityEvent nightStartEvent;
	/// <summary>
	/// Called at the beginning of a morning
	/// </summary>
	public UnityEvent dayStartEvent;

	#endregion Unity Events

	#region Properties

	/// <summary>
	/// Returns true if the SaveManager's SaveLock is set.
	/// </summary>
	public bool SaveLock
	{
		get
		{
			return SaveManager.saveLock;
		}
	}

	/// <summary>
	/// Returns the publically available carry over track settings from the carry over track player
	/// </summary>
	public TrackSettings carryOver
	{
		get
		{
			return CarryOverTrackPlayer.carryOverSettings;
		}
	}

	/// <summary>
	/// Year held in the sky time script
	/// </summary>
	public int timeYear
	{
		// Without a sky dome the date reads as year, month and day 1, and the setters below do
		// nothing.
		get
		{
			if (skyDome)
				return skyDome.Cycle.Year;
			else
				return 1;
		}
		set
		{
			if (skyDome)
				skyDome.Cycle.Year = value;
		}
	}

	/// <summary>
	/// Month held in the sky time script
	/// </summary>
	public int timeMonth
	{
		get
		{
			if (skyDome)
				return skyDome.Cycle.Month;
			else
				return 1;
		}
		set
		{
			if (skyDome)
				skyDome.Cycle.Month = value;
		}
	}

	/// <summary>
	/// Day held in the sky time script
	/// </summary>
	public int timeDay
	{
		get
		{
			if (skyDome)
				return skyDome.Cycle.Day;
			else
				return 1;
		}
		set
		{
			if (skyDome)
				skyDome.Cycle.Day = value;
		}
	}

	/// <summary>
	/// Hour held in the sky time script
	/// </summary>
	public float timeHour
	{
		// Without a sky dome the hour reads as 0.
		get
		{
			if (skyDome)
				return skyDome.Cycle.Hour;
			else
				return 0;
		}
		set
		{
			if (skyDome)
				skyDome.Cycle.Hour = value;
		}
	}

	public TOD_Time SkyTime
	{
		get
		{
			return skyTime;
		}
	}

	

	public TOD_Sky SkyDome
	{
		get
		{
			// Unity's implicit bool is false for a missing or destroyed reference, so the tag
			// lookup runs again after the old sky is gone.
			if (!skyDome)
				skyDome = GameObject.FindGameObjectWithTag("SkyDome").GetComponent<TOD_Sky>();
			return skyDome;
		}
	}

	#endregion

	/// <summary>
	/// Runs once before the first scene loads, so the sceneLoaded handler exists before any
	/// GameManager; the handler checks Instance itself.
	/// </summary>
	[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
	private static void Initialise()
	{
		Application.SetStackTraceLogType(LogType.Log, StackTraceLogType.ScriptOnly);
		SceneManager.sceneLoaded += SceneManager_sceneLoaded;
	}

	private static void SceneManager_sceneLoaded(Scene scene, LoadSceneMode mode)
	{
		if (Instance && SaveManager.SceneIsValid(scene.buildIndex, true))
			Instance.LevelWasLoaded();
	}

	protected override void Awake()
	{
		// base.Awake settles the singleton; duplicates stop at the next check, so the manager Init
		// calls run on the surviving instance only.
		base.Awake();

		if (Instance != this)
			return;

		Application.SetStackTraceLogType(LogType.Log, StackTraceLogType.ScriptOnly);

		// Sky and light references are gathered before the other managers are initialised.
		LoadSceneReferences();

		SaveManager.Init();
		PlantManager.Init();
		InteractionManager.Init();

		AmbienceZone.carryOverMusicPlayer = carryOverPlayer;

		// Starting with dayTriggered true keeps dayStartEvent from firing in the first morning
		// window; nightStartEvent must fire first.
		dayTriggered = true;
	}

	protected override void Subscribe()
	{
		base.Subscribe();
		EventHandler.SaveTime += SaveData;
		EventHandler.LoadTime += LoadData;
	}

	protected override void Unsubscribe()
	{
		base.Unsubscribe();
		EventHandler.SaveTime -= SaveData;
		EventHandler.LoadTime -= LoadData;

		// Stops the once-a-second TickPlayTime started in Start.
		CancelInvoke("TickPlayTime");
	}

	private void LevelWasLoaded()
	{
		// Clears the input block set by LoadSequence when the scene change began.
		PlayerInfo.eatInput = false;
		LoadSceneReferences();
		SetSkyDomeTime();
		// A scene change made with the default LEVEL_INFO mask gets a full save half a second
		// after arrival.
		if (SaveManager.loadMask == SaveLoadMask.LEVEL_INFO)
			StartCoroutine(save());
		StartCoroutine(FadeAudio(1, 1));
	}

	System.Collections.IEnumerator save()
	{
		yield return new WaitForSeconds(0.5f); // Just in case everything isn't ready
		SaveManager.Save(SaveLoadMask.All, true, false, false, "On Scene Load");
	}

	/// <summary>
	/// Example: a stored day of 0 becomes sky day 1, and a stored month of 4 becomes sky month 5.
	/// </summary>
	private void SetSkyDomeTime()
	{
		if (!skyDome)
			return;
		// Restores the time captured in LoadScene before the previous scene was left. TimeData
		// counts the date from zero, the sky from one.
		skyDome.Cycle.Hour = TimeData.timeBeforeLevelLoad.hour;
		skyDome.Cycle.Day = TimeData.timeBeforeLevelLoad.day + 1;
		skyDome.Cycle.Month = TimeData.timeBeforeLevelLoad.month + 1;
		skyDome.Cycle.Year = TimeData.timeBeforeLevelLoad.year + 1;
	}

	void Start()
	{
		// skyTime must already be set here, either in the inspector or by LoadSceneReferences in
		// Awake.
		originalDayLength = skyTime.DayLengthInMinutes;

		// First tick after one second, then one tick per second.
		InvokeRepeating("TickPlayTime", 1f, 1f);

		Application.focusChanged += Application_focusChanged;
	}

	private void Application_focusChanged(bool obj)
	{
		// Reapplies the stored action map whenever focus changes, if an input component is
		// registered.
		if (GameInputManager.playerInput)
			GameInputManager.playerInput.SwitchCurrentActionMap(GameInputManager.currentActionMap);
	}

	private void LoadSceneReferences()
	{
		// Build indexes 0, 1 and 2 have no sky dome lookup; the existing references are kept.
		if(SceneManager.GetActiveScene().buildIndex == 0 || SceneManager.GetActiveScene().buildIndex == 1 || SceneManager.GetActiveScene().buildIndex == 2)
		{
			return;
		}

		skyDome = GameObject.FindGameObjectWithTag("SkyDome").GetComponent<TOD_Sky>();
		skyTime = skyDome.gameObject.GetComponent<TOD_Time>();
		#region Sky Settings
		timeHour = skyDome.Cycle.Hour;
		timeDay = skyDome.Cycle.Day;
		timeMonth = skyDome.Cycle.Month;
		timeYear = skyDome.Cycle.Year;
		#endregion

		#region Terrains
		// The terrain array is only replaced when an active terrain exists; otherwise the previous
		// array stays.
		if(Terrain.activeTerrain)
			activeTerrains = Terrain.activeTerrains;
		#endregion

		#region Lights
		// The shadow component is read from the light object that the sky's TOD_Components points
		// to.
		mainLight = skyDome.GetComponent<TOD_Components>().Light.GetComponent<NGSS_Directional>(); ;
		#endregion
	}

	private float timesincelastocclusion = 0;
	/// <summary>
	/// Seconds between occlusion broadcasts.
	/// </summary>
	[SerializeField] private float occlusionDelay = 0.21f;
	public int normalOccludeAngle = 22;
	public int buildingOccludeAngle = 90;
	/// <summary>
	/// Holds the angle most recently sent by PerformOcclusionCheck.
	/// </summary>
	public int curAngle;
	private bool dayTriggered = true;
	// Update is called once per frame
	void Update()
	{
		// Nothing below runs in build indexes 0 to 2, where skyTime and skyDome may be unset.
		if (SceneManager.GetActiveScene().buildIndex ==0 || SceneManager.GetActiveScene().buildIndex == 1 || SceneManager.GetActiveScene().buildIndex == 2)
		{
			return;
		}
		
		//check for light time
		if(skyTime.DayLengthInMinutes == 0.05f && skyDome.Cycle.Hour >= 7 && skyDome.Cycle.Hour < 9.5f) {
			skyTime.DayLengthInMinutes = originalDayLength;
			foreach (WaterController obj in (UnityEngine.Object.FindObjectsOfType(typeof(WaterController)) as WaterController[]))
				obj.updateTick = 0.5f;
		}
		// The two flags let each event fire once per switch: at hour 19 night fires and clears
		// dayTriggered, then at hour 5.3 day fires and clears nightTriggered. A jump from 12
		// straight to 20 still fires night, but a jump that skips a window fires nothing.
		if (timeHour >= 18.7 && timeHour < 24 && !nightTriggered)
		{
			nightTriggered = true;
			dayTriggered = false;
			nightStartEvent.Invoke();
		}
		if (timeHour >= 5.3f && timeHour < 10 && !dayTriggered)
		{
			dayTriggered = true;
			nightTriggered = false;
			dayStartEvent.Invoke();
		}

		// At about 60 frames per second (0.0167 s each) the check passes after 13 frames, since 12
		// frames add up to only 0.2.
		timesincelastocclusion += Time.deltaTime;
		if (timesincelastocclusion > occlusionDelay)
		{
			PerformOcclusionCheck();
			timesincelastocclusion = 0;
		}
	}

	private void PerformOcclusionCheck()
	{
		// With default values, 90 is sent while inside a building and 22 otherwise.
		curAngle = (PlayerInfo.currentBuilding ? buildingOccludeAngle : normalOccludeAngle);
		EventHandler.OnOcclude(curAngle);
	}

	private void OnApplicationFocus(bool focus)
	{
		if (focus)
			Cursor.lockState = CursorLockMode.Confined;
	}

	#region Load Methods

	public void Reload()
	{
		StartCoroutine(DelayLoad());
	}

	/// <summary>
	/// Waits 0.7 s after starting the fade, sets the player grounded, waits another second, then
	/// loads build index 2 directly without the save steps in LoadScene.
	/// </summary>
	public IEnumerator DelayLoad()
	{
		ScreenEffects.FadeCamera(true, 1f);
		yield return new WaitForSeconds(0.7f);
		Player.Instance.ChangeState(States.Grounded);
		yield return new WaitForSeconds(1);
		SceneManager.LoadScene(2);
	}

	public void Sleep()
	{
		// 0.05 minutes is 3 seconds per in-game day; Update restores the saved length in the
		// morning window.
		skyTime.DayLengthInMinutes = 0.05f;
		foreach (WaterController obj in (UnityEngine.Object.FindObjectsOfType(typeof(WaterController)) as WaterController[]))
			obj.updateTick = 0.01f;
	}

	private void OnLevelLoaded()
	{
		LoadSceneReferences();
		SetSkyDomeTime();
	}

	/// <summary>
	/// Reads through the time properties, so without a sky dome the saved date is 1/1/1 at hour 0.
	/// </summary>
	public void SaveData()
	{
		SaveManager.globalData.timeYear = timeYear;
		SaveManager.globalData.timeMonth = timeMonth;
		SaveManager.globalData.timeDay = timeDay;
		SaveManager.globalData.timeHour = timeHour;
	}

	public void LoadData()
	{
		timeYear = SaveManager.globalData.timeYear;
		timeMonth = SaveManager.globalData.timeMonth;
		timeDay = SaveManager.globalData.timeDay;
		timeHour = SaveManager.globalData.timeHour;

		if (skyDome)
		{	
			skyDome.Cycle.Year = timeYear;
			skyDome.Cycle.Month = timeMonth;
			skyDome.Cycle.Day = timeDay;
			skyDome.Cycle.Hour = timeHour;
		
			// Bloom frames are only checked when the sky object has a DayCycle_EventsController.
			if (skyDome.GetComponent<DayCycle_EventsController>())
				skyDome.GetComponent<DayCycle_EventsController>().CheckForBloomFrames(true);
		}
	}
	#endregion Load Methods

	#region Debug
	public void LoadSaveFile()
	{
		SaveManager.LoadSaveFile(LevelToLoad);
	}
	#endregion

	#region Loading Methods
	/// <summary>
	/// Resolves the scene name from its index through SaveFile, records the index for the loading
	/// screen, then uses the name overload.
	/// </summary>
	public void LoadScene(int sceneToLoad, SaveLoadMask infoToLoadOnChange = SaveLoadMask.LEVEL_INFO)
	{
		Debug.LogFormat("Loading mask: {0}", infoToLoadOnChange);
		
		string LevelName = SaveFile.GetUnloadedSceneName(sceneToLoad);
		LoadingScreen.targetLevel = sceneToLoad;
		LoadScene(LevelName, infoToLoadOnChange);
	}

	/// <summary>
	/// Load a scene by string name
	/// </summary>
	/// <param name="levelToLoad">The name of the level to load, including the scene folder</param>
	public void LoadScene(string levelToLoad, SaveLoadMask infoToLoadOnChange = SaveLoadMask.LEVEL_INFO)
	{
		// Must be set before StopAllAudio, which compares it with "CaveScene".
		LoadingScreen.targetLevelName = levelToLoad;
		StopAllAudio();
		ScreenEffects.FadeCamera(true, 1f);

		SaveManager.loadIsSceneChange = true;
		// loadMask is read again by LevelWasLoaded after the new scene loads.
		SaveManager.loadMask = infoToLoadOnChange;

		//Update cursor state
		Cursor_Manager.Instance.SetCursor(CursorTypes.None);

		//Save time data so that  loaded scenes can use it
		TimeData.timeBeforeLevelLoad = TimeData.currentTime;

		// A cave death reload saves with DEATH_SAVE; any other change saves with LEVEL_INFO.
		if (SaveSceneInfo())
		{
			if (infoToLoadOnChange == SaveLoadMask.DEATH_RELOAD_CAVE)
				SaveManager.Save(SaveLoadMask.DEATH_SAVE, false, true, false, "Player Cave Death");
			else
				SaveManager.Save(SaveLoadMask.LEVEL_INFO, false, true, false, "Scene Change (No file write performed via this method)");

			// This indexed lookup depends on SaveSceneInfo having confirmed that an entry for the
			// current scene exists.
			SaveManager.activeSave.levels[SaveManager.activeSceneName].levelExitTime = SaveManager.playTime;
		}

		StartCoroutine(LoadSequence());
	}

	/// <summary>
	/// True only when a save exists, has at least one level, and holds the current scene; for
	/// example, levels holding only "Forest" while in "CaveScene" gives false and skips the save.
	/// </summary>
	private bool SaveSceneInfo()
	{
		bool file_IsInvalid = SaveManager.activeSave == null;
		bool save_HasNoSceneInfo = file_IsInvalid || SaveManager.activeSave.levels == null || SaveManager.activeSave.levels.Count <= 0;
		bool save_NewToScene = !save_HasNoSceneInfo && !SaveManager.activeSave.levels.ContainsKey(SaveManager.activeSceneName);

		return !file_IsInvalid && !save_HasNoSceneInfo && !save_NewToScene;
	}

	private IEnumerator LoadSequence()
	{
		// Blocks player input until LevelWasLoaded clears it in the next valid scene.
		PlayerInfo.eatInput = true;

		if (SaveManager.activeSave != null)
		{
			// Creates the level entry for the current scene before the exit time is written into
			// it.
			SaveManager.activeSave.CreateLevelDataForScene(SaveManager.activeSceneName);
			SaveManager.activeSave.levels[SceneManager.GetActiveScene().name].timeLevelExited = TimeData.currentTime;
		}

		// The one-second wait matches the camera fade started in LoadScene.
		yield return new WaitForSeconds(1f);
		ScreenEffects.EnableVirtualCam(false);
		SceneManager.LoadScene("LoadingScreen");
	}

	private void StopAllAudio()
	{
		//Arbitrary until the audio manager is written
		if (GarneZo.Audio.MusicPlayer.Current)
			GarneZo.Audio.MusicPlayer.Current.SceneLoadOut();

		
		if (AmbienceZone.currentMusic)
		{
			// Carry-over music fades only when entering or leaving "CaveScene"; otherwise it keeps
			// playing across the change.
			if (LoadingScreen.targetLevelName == "CaveScene" || SaveManager.activeSceneName == "CaveScene")
				AmbienceZone.carryOverMusicPlayer.FadeOut(1, true);
		}

		if (AmbienceZone.currentAmbience)
			AmbienceZone.currentAmbience.ambience.FadeOut(2);

		if (AmbienceZone.currentCombat)
			AmbienceZone.currentCombat.combat.FadeOut(2);
	}
	/// <summary>
	/// MoveTowards moves the volume by speed times frame time; at speed 1, going from 0 to 1 takes
	/// about one second, and the final step lands exactly on the target, so the loop ends.
	/// </summary>
	IEnumerator FadeAudio(float volume, float speed = 1)
    {
		while (AudioListener.volume != volume)
        {
			AudioListener.volume = Mathf.MoveTowards(AudioListener.volume, volume, speed * Time.deltaTime);
			yield return null;
        }
    }
    #endregion

    private void TickPlayTime()
	{
		// Each call adds one second to play time and one to the count since the last save.
		SaveManager.playTime = SaveManager.playTime.Add(new TimeSpan(0, 0, 0, 1));
		SaveManager.timeSinceLastSave++;
	}

	private bool nightTriggered;
}
