/*
 * Holds user settings as static pairs: committed values and pending temp values. The static
 * constructor loads presets and PlayerPrefs, and on each valid scene load everything is reloaded
 * and reapplied. ApplySettings pushes temp values into mixers, quality settings, UI scale,
 * lighting, terrains and input for the groups a SettingsMask selects. SaveChanges copies temp
 * values into the committed fields and PlayerPrefs, ResetChanges copies committed values back into
 * temp, and LoadSettings fills both from PlayerPrefs with defaults.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public static class Settings
{
	#region Fields
	public static QualityPreset currentQualitySettings = new QualityPreset();
	public static QualityPreset tempQualitySettings = new QualityPreset();
	public static SettingPreset[] settingsPresets;

	/// <summary>
	/// Overwritten by LoadSettings in the static constructor, where the default depends on graphics
	/// memory.
	/// </summary>
	public static int qualityIndex = 2;
	public static int tempQualityIndex = 2;

	public static bool showFramerate;
	public static bool tempShowFramerate = false;

	public static bool tabCycle;
	public static bool tempTabCycle = false;

	public static float inventoryX = 230;
	public static float inventoryY;

	public static float mainVolume;
	/// <summary>
	/// Volumes are steps from 0 to 8, which ApplySettings maps to mixer values. Step 4 is also
	/// LoadSettings' default.
	/// </summary>
	public static float tempMainVolume = 4;

	public static float musicVolume;
    public static float tempMusicVolume = 4;

    public static bool vSync;
	public static bool tempvSync = true;

	public static bool fullScreen;
	public static bool tempFullScreen = true;

	public static int resolutionIndex;
	public static int tempResolutionIndex;

	public static int uiScaleIndex;
	public static int tempUIScaleIndex;

	public static int inputIndex;
	public static int tempInputIndex;

    /// <summary>
    /// True only while the "Player_Special" action map is active with the "Keyboard&amp;Mouse"
    /// scheme.
    /// </summary>
    public static bool rollSnap
    {
        get
        {
            if (GameInputManager.currentActionMap == "Player_Special" && GameInputManager.activeControlScheme == "Keyboard&Mouse")
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }


    private static bool _attackSnap;
    /// <summary>
    /// The getter also returns true in that special keyboard-and-mouse map. Setting false there
    /// stores the flag, but the getter still returns true.
    /// </summary>
    public static bool attackSnap
    {
        get
        {
            if ((GameInputManager.currentActionMap == "Player_Special" && GameInputManager.activeControlScheme == "Keyboard&Mouse") || _attackSnap)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        set
        {
            _attackSnap = value;
        }
    }
	public static bool tempAttackSnap = true;
    /// <summary>
    /// Saved and loaded with the accessibility group straight from this field, with no temp copy.
    /// </summary>
    public static bool allowScreenshake = true;

    #endregion

    #region Initialization

    /// <summary>
    /// The body is empty; calling it makes the static constructor run if it has not already.
    /// </summary>
    public static void Init()
	{

	}
	#endregion

	#region Initial Setting Load and Initialization
	static Settings()
	{
		// Presets come from every SettingPreset under a Resources "Settings" folder, in the order
		// LoadAll returns them. ChangeQualityPreset indexes this array.
		settingsPresets = Resources.LoadAll("Settings", typeof(SettingPreset)).Cast<SettingPreset>().ToArray();

		LoadSettings();
		// ApplySettings dereferences PauseMenu.Instance in most groups, so settings are applied
		// here only when a pause menu exists.
		if (PauseMenu.Instance != null)
		{
			ApplySettings(SettingsMask.All, false, false);
		}

		SceneManager.sceneLoaded += LoadOnLevelChange;
	}
	private static void LoadOnLevelChange(Scene s, LoadSceneMode mode)
	{
		// SaveManager is told about the scene load before settings are reloaded.
		SaveManager.OnLevelFinishedLoading(s, mode);

		if (SaveManager.SceneIsValid(s.name, true))
		{
			LoadSettings();
			// Reapplies without saving, because the values were just read from PlayerPrefs.
			ApplySettings(SettingsMask.All, false, true);
		}
	}
	#endregion

	#region Active Setting Application Handling
	public static void ChangeQualityPreset(int i)
	{
		// Only the temp preset changes, and the Graphics apply with save=true then commits it.
		tempQualitySettings = settingsPresets[i].preset;
		tempQualityIndex = i;

		ApplySettings(SettingsMask.Graphics, true, true);
		return;
	}

	public static void ChangeResolution()
	{
		Cursor.lockState = CursorLockMode.None;

		Resolution res = PauseMenu.Instance.resolutions[tempResolutionIndex];
		// The resolution comes from the pause menu's list at tempResolutionIndex, and the current
		// full-screen state is kept.
		Screen.SetResolution(res.width, res.height, Screen.fullScreen);

		Cursor.lockState = CursorLockMode.Locked;
	}
	public static void ToggleFullScreen()
	{
		// The cursor is unlocked for the screen change and locked again afterwards.
		Cursor.lockState = CursorLockMode.None;

		Screen.fullScreen = tempFullScreen;

		Cursor.lockState = CursorLockMode.Locked;
	}
	public static void ToggleAttackSnap(bool b)
	{
		// Saving the Controls group also writes the current temp input index and tab cycle.
		attackSnap = tempAttackSnap = b;

		SaveChanges(SettingsMask.Controls);
	}

	/// <summary>
	/// Reads only temp values. save commits the masked groups through SaveChanges, and updateUI
	/// refreshes the pause menu's controls group and all its UI settings.
	/// </summary>
	public static void ApplySettings(SettingsMask mask, bool save = true, bool updateUI = true)
	{
		if ((mask & SettingsMask.Accessibility) != 0)
		{
			if (PauseMenu.Instance.frameRateObject)
				PauseMenu.Instance.frameRateObject.SetActive(tempShowFramerate);
		}

		if ((mask & SettingsMask.Audio) != 0)
		{
			// A switch on a float matches only exact whole steps 0 to 8. Any other value leaves
			// the mixer parameter unchanged.
			switch (tempMainVolume)
			{
				case 0:
					PauseMenu.Instance.mainVolumeMixer.audioMixer.SetFloat("Master Volume", -60);
					break;
				case 1:
					PauseMenu.Instance.mainVolumeMixer.audioMixer.SetFloat("Master Volume", -10);
					break;
				case 2:
					PauseMenu.Instance.mainVolumeMixer.audioMixer.SetFloat("Master Volume", -5);
					break;
				case 3:
					PauseMenu.Instance.mainVolumeMixer.audioMixer.SetFloat("Master Volume", 0);
					break;
				case 4:
					PauseMenu.Instance.mainVolumeMixer.audioMixer.SetFloat("Master Volume", 5);
					break;
				case 5:
					PauseMenu.Instance.mainVolumeMixer.audioMixer.SetFloat("Master Volume", 9);
					break;
				case 6:
					PauseMenu.Instance.mainVolumeMixer.audioMixer.SetFloat("Master Volume", 12);
					break;
				case 7:
					PauseMenu.Instance.mainVolumeMixer.audioMixer.SetFloat("Master Volume", 14);
					break;
				case 8:
					PauseMenu.Instance.mainVolumeMixer.audioMixer.SetFloat("Master Volume", 16);
					break;
			}
			// Music uses its own curve on the music mixer: step 0 sets -80, step 4 sets -12 and
			// step 8 sets 5.
			switch (tempMusicVolume)
			{
				case 0:
					PauseMenu.Instance.musicVolumeMixer.audioMixer.SetFloat("Master Volume", -80);
					break;
				case 1:
					PauseMenu.Instance.musicVolumeMixer.audioMixer.SetFloat("Master Volume", -30);
					break;
				case 2:
					PauseMenu.Instance.musicVolumeMixer.audioMixer.SetFloat("Master Volume", -23);
					break;
				case 3:
					PauseMenu.Instance.musicVolumeMixer.audioMixer.SetFloat("Master Volume", -17);
					break;
				case 4:
					PauseMenu.Instance.musicVolumeMixer.audioMixer.SetFloat("Master Volume", -12);
					break;
				case 5:
					PauseMenu.Instance.musicVolumeMixer.audioMixer.SetFloat("Master Volume", -6);
					break;
				case 6:
					PauseMenu.Instance.musicVolumeMixer.audioMixer.SetFloat("Master Volume", -2);
					break;
				case 7:
					PauseMenu.Instance.musicVolumeMixer.audioMixer.SetFloat("Master Volume", 3);
					break;
				case 8:
					PauseMenu.Instance.musicVolumeMixer.audioMixer.SetFloat("Master Volume", 5);
					break;
			}

		}

		if ((mask & SettingsMask.Graphics) != 0)
		{
			int x;
			// The cap is the text of the frame-cap dropdown option at frameRateCapIndex. Text that
			// does not parse as an integer leaves Application.targetFrameRate as it was.
			if (Int32.TryParse(PauseMenu.Instance.frameCapDropdown.options[tempQualitySettings.frameRateCapIndex].text, out x))
			{
				Application.targetFrameRate = x;
			}
			else
            {
				x = 90;
			}
			QualitySettings.SetQualityLevel(tempQualityIndex);
			QualitySettings.shadows = (ShadowQuality)tempQualitySettings.shadows;
			QualitySettings.vSyncCount = tempvSync ? 1 : 0;

            // Indexes 0 to 3 give scales 0.8, 1, 1.2 and 1.5, and any other index gives 1. The
            // event then tells listeners the scale changed.
            switch (tempUIScaleIndex) { 
            case 0:
				UIScaler.globalScale = 0.8f;
				break;
			case 1:
				UIScaler.globalScale = 1f;
				break;
			case 2:
				UIScaler.globalScale = 1.2f;
				break;
			case 3:
                UIScaler.globalScale = 1.5f;
				break;
			default:
				UIScaler.globalScale = 1f;
				break;
			}
			EventHandler.OnUIScaleChange();

			if (GameManager.Instance)
			{
				if (GameManager.Instance.mainLight)
				{
					// A higher index gives a higher shadow-map resolution and lower softness.
					// Index 4 gives the same Ultra resolution and 0.455 softness as index 3.
					switch (tempQualitySettings.shadowMapResIndex)
					{
						case 0:
							GameManager.Instance.mainLight.NGSS_SHADOWS_RESOLUTION = NGSS_Directional.ShadowMapResolution.Low;
							GameManager.Instance.mainLight.NGSS_SHADOWS_SOFTNESS = 1.5f;
							break;
						case 1:
							GameManager.Instance.mainLight.NGSS_SHADOWS_RESOLUTION = NGSS_Directional.ShadowMapResolution.Med;
							GameManager.Instance.mainLight.NGSS_SHADOWS_SOFTNESS = 1f;
							break;
						case 2:
							GameManager.Instance.mainLight.NGSS_SHADOWS_RESOLUTION = NGSS_Directional.ShadowMapResolution.High;
							GameManager.Instance.mainLight.NGSS_SHADOWS_SOFTNESS = 0.6f;
							break;
						case 3:
							GameManager.Instance.mainLight.NGSS_SHADOWS_RESOLUTION = NGSS_Directional.ShadowMapResolution.Ultra;
							GameManager.Instance.mainLight.NGSS_SHADOWS_SOFTNESS = 0.455f;
							break;
						case 4:
							GameManager.Instance.mainLight.NGSS_SHADOWS_RESOLUTION = NGSS_Directional.ShadowMapResolution.Ultra;
							GameManager.Instance.mainLight.NGSS_SHADOWS_SOFTNESS = 0.455f;
							break;
					}
				}

				// Null entries are skipped. Each terrain gets the temp preset's detail density,
				// detail distance and shadow casting.
				for (int i = 0; i < GameManager.Instance.activeTerrains.Length; i++)
				{
					if (GameManager.Instance.activeTerrains[i] != null)
					{
						GameManager.Instance.activeTerrains[i].detailObjectDensity = tempQualitySettings.terrainObjectDensity;
						GameManager.Instance.activeTerrains[i].detailObjectDistance = tempQualitySettings.terrainObjectDistance;
						GameManager.Instance.activeTerrains[i].castShadows = tempQualitySettings.terrainCastShadow;
					}
				}
			}
		}

		if ((mask & SettingsMask.Controls) != 0)
		{
            if (updateUI && PauseMenu.Instance != null)
            {
				PauseMenu.Instance.SetControlsGroup(tempInputIndex);
			}
            // The player's input scheme changes even when updateUI is false.
            if (Player.Instance != null)
            {
				Player.Instance.ChangeInputScheme(tempInputIndex);
			}
		}

		if (save)
		{
			SaveChanges(mask);
		}

		if (updateUI && PauseMenu.Instance != null)
		{
			PauseMenu.Instance.LoadAllUISettings();
		}
	}

	/// <summary>
	/// Discards pending edits by copying committed values into temp. The apply below uses
	/// save=true, so those values are written to PlayerPrefs again.
	/// </summary>
	public static void ResetChanges()
	{
		tempShowFramerate = showFramerate;
		tempMainVolume = mainVolume;
        tempMusicVolume = musicVolume;

        tempResolutionIndex = resolutionIndex;
		tempFullScreen = fullScreen;
		tempvSync = vSync;
		tempUIScaleIndex = uiScaleIndex;
		tempQualityIndex = qualityIndex;
		tempInputIndex = inputIndex;

		tempQualitySettings = currentQualitySettings;

		ApplySettings(SettingsMask.All);
	}

	public static void SaveChanges(SettingsMask mask = SettingsMask.All)
	{
		// Each group writes temp values to PlayerPrefs and then marks them committed. Inventory
		// position and screenshake are written straight from their fields.
		if ((mask & SettingsMask.Accessibility) != 0)
		{
			PlayerPrefs.SetInt("FrameRateEnabled", tempShowFramerate ? 1 : 0);
			showFramerate = tempShowFramerate;

			PlayerPrefs.SetFloat("InventoryX", inventoryX);
			PlayerPrefs.SetFloat("InventoryY", inventoryY);

			PlayerPrefs.SetInt("Screenshake", allowScreenshake ? 1 : 0);
		}
		if ((mask & SettingsMask.Audio) != 0)
		{
			PlayerPrefs.SetFloat("MainVolume", tempMainVolume);
			mainVolume = tempMainVolume;

			PlayerPrefs.SetFloat("MusicVolume", tempMusicVolume);
			musicVolume = tempMusicVolume;
		}

		if ((mask & SettingsMask.Graphics) != 0)
		{
			PlayerPrefs.SetInt("FullScreen", tempFullScreen ? 1 : 0);
			fullScreen = tempFullScreen;

			PlayerPrefs.SetInt("Resolution", tempResolutionIndex);
			resolutionIndex = tempResolutionIndex;

			PlayerPrefs.SetInt("vSyncEnabled", tempvSync ? 1 : 0);
			vSync = tempvSync;

			PlayerPrefs.SetInt("UIScale", tempUIScaleIndex);
			uiScaleIndex = tempUIScaleIndex;

			PlayerPrefs.SetInt("FrameRateCap", tempQualitySettings.frameRateCapIndex);
			PlayerPrefs.SetInt("ShadowResolution", tempQualitySettings.shadowMapResIndex);
			PlayerPrefs.SetInt("ShadowsEnabled", tempQualitySettings.shadows);
			PlayerPrefs.SetInt("QualityIndex", tempQualityIndex);
			qualityIndex = tempQualityIndex;

			// From here the committed quality preset is the temp preset.
			currentQualitySettings = tempQualitySettings;
		}

		if ((mask & SettingsMask.Controls) != 0)
		{
			PlayerPrefs.SetInt("InputIndex", tempInputIndex);
			inputIndex = tempInputIndex;

			PlayerPrefs.SetInt("TabCycle", tempTabCycle ? 1 : 0);
			tabCycle = tempTabCycle;

			PlayerPrefs.SetInt("AttackSnap", tempAttackSnap ? 1 : 0);
			attackSnap = tempAttackSnap;
		}
	}
	/// <summary>
	/// Fills both the committed and temp copies from PlayerPrefs. The second argument of each Get
	/// call is used only when the key is missing.
	/// </summary>
	public static void LoadSettings(SettingsMask mask = SettingsMask.All)
	{
		if ((mask & SettingsMask.Accessibility) != 0)
		{
			// Any stored value other than 0 counts as enabled.
			showFramerate = tempShowFramerate = PlayerPrefs.GetInt("FrameRateEnabled", 0) == 0 ? false : true;

			inventoryX = PlayerPrefs.GetFloat("InventoryX", 230);
			inventoryY = PlayerPrefs.GetFloat("InventoryY", 0);

			allowScreenshake = PlayerPrefs.GetInt("Screenshake", 1) == 0 ? false : true;
		}

		if ((mask & SettingsMask.Audio) != 0)
		{
			mainVolume = tempMainVolume = PlayerPrefs.GetFloat("MainVolume", 4);
			musicVolume = tempMusicVolume = PlayerPrefs.GetFloat("MusicVolume", 4);
		}

		if ((mask & SettingsMask.Graphics) != 0)
		{
			// With no stored quality, the default depends on graphics memory in megabytes: below
			// 2000 gives 0, below 4000 gives 1, below 8000 gives 2, otherwise 3. For example, 3072
			// gives 1.
			int mem = SystemInfo.graphicsMemorySize;
			if (mem < 2000)
			{
				qualityIndex = tempQualityIndex = PlayerPrefs.GetInt("QualityIndex", 0);
			}
			else if (mem < 4000)
			{
				qualityIndex = tempQualityIndex = PlayerPrefs.GetInt("QualityIndex", 1);
			}
			else if (mem < 8000)
			{
				qualityIndex = tempQualityIndex = PlayerPrefs.GetInt("QualityIndex", 2);
			}
			else
			{
				qualityIndex = tempQualityIndex = PlayerPrefs.GetInt("QualityIndex", 3);
			}

			uiScaleIndex = tempUIScaleIndex = PlayerPrefs.GetInt("UIScale", 1);

			// Only a stored 1 means full screen, and a missing key defaults to 1.
			int f = PlayerPrefs.GetInt("FullScreen", 1) == 1 ? 1 : 0;
			tempFullScreen = f == 0 ? false : true;
			fullScreen = f == 0 ? false : true;

			// Defaults to -1 when no resolution has been stored.
			resolutionIndex = tempResolutionIndex = PlayerPrefs.GetInt("Resolution", -1);

			int v = PlayerPrefs.GetInt("vSyncEnabled", 1) == 1 ? 1 : 0;
			tempvSync = v == 0 ? false : true;
			 vSync = v == 0 ? false : true;

			currentQualitySettings.shadowMapResIndex = tempQualitySettings.shadowMapResIndex = PlayerPrefs.GetInt("ShadowResolution", 3);
			currentQualitySettings.shadows = tempQualitySettings.shadows = PlayerPrefs.GetInt("ShadowsEnabled", 2);
			// Writes the shadow and frame-cap fields of both preset objects, with defaults of
			// shadow resolution 3, shadows 2 and frame cap index 3.
			currentQualitySettings.frameRateCapIndex = tempQualitySettings.frameRateCapIndex = PlayerPrefs.GetInt("FrameRateCap", 3);
		}

		if ((mask & SettingsMask.Controls) != 0)
		{
			inputIndex = tempInputIndex = PlayerPrefs.GetInt("InputIndex", 0);

			int t = PlayerPrefs.GetInt("TabCycle", 0) == 1 ? 1 : 0;
			tempTabCycle = t == 1 ? true : false;
			tabCycle = t == 0 ? false : true;

			// Attack snap is on unless a value other than 1 was stored.
			int a = PlayerPrefs.GetInt("AttackSnap", 1) == 1 ? 1 : 0;
			tempAttackSnap = a == 0 ? false : true;
			attackSnap = a == 0 ? false : true;
		}
	}

    #endregion

    #region Gizmos
    #endregion
}
