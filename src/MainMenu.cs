/*
 * Controls the main menu. It switches between the main, save-slot and customizer views by giving
 * one Cinemachine virtual camera priority 2 and the others 0, and shows or hides the matching UI
 * groups, often after fixed Invoke delays. Update eases the live camera's offset toward the x and
 * y targets. StartGame sets the save load flags, fades the screen and starts DelayLoad, which
 * after 0.7 s picks the saved scene or a fallback and loads scene index 2.
 */
using Cinemachine;
using Stem;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour
{
    public float lookAmount;
    public float lookSpeed;
    public CinemachineCameraOffset cmOffset;
    public CinemachineVirtualCamera mainTarget;
    public CinemachineVirtualCamera customizerTarget;
    public CinemachineVirtualCamera saveSlotsTarget;
    /// <summary>
    /// Targets for the camera offset. Only LoadTransition changes them, setting y.
    /// </summary>
    float x;
    float y;
    bool loadTransition;
    public TOD_Sky skyDome;

    [SoundID]
    public ID[] loadSounds;

    public Animator screenFadeAnim;
    public Animator logoAnim;
    public ParticleSystem buttonParticles;
    public GameObject playButton;
    public GameObject saveSlotGroup;
    public GameObject customizerGroup;
    public GameObject whereFromGroup;
    public GameObject controlsGroup;
    public CharacterCustomizer customizer;
    public GameObject socialButtons;
    public GameObject[] mainMenuGroup;

    public UnityEngine.Audio.AudioMixerGroup mixer;

    public bool firstTimeLoad = true;


    void Awake()
    {
        // Stops Log-type messages from recording stack traces.
        Application.SetStackTraceLogType(LogType.Log, StackTraceLogType.None);
    }

    // Start is called before the first frame update
    void Start()
    {
        LevelPortal.DestinationPortal = "";
        saveSlotGroup.SetActive(false);
        Settings.Init();
        Cursor.visible = true;

        // Without any save files, the quality level is set to 2.
        if (!SaveManager.saveFilesAvailable)
        {
            QualitySettings.SetQualityLevel(2);
        }
    }

    private void Update()
    {
        // Closes a fixed fraction of the gap each frame: with lookSpeed 1.5 at 60 fps, about 2.5%
        // per frame.
        cmOffset.m_Offset.x = Mathf.Lerp(cmOffset.m_Offset.x, x, Time.deltaTime * lookSpeed);
        cmOffset.m_Offset.y = Mathf.Lerp(cmOffset.m_Offset.y, y, Time.deltaTime * lookSpeed);
    }

    IEnumerator DelayLoad()
    {
        yield return new WaitForSeconds(0.7f);

        // A valid saved scene becomes the loading target; otherwise the fallback target is used.
        if (SaveManager.SceneIsValid(SaveManager.activeSave.scene, true))
        {
            LoadingScreen.targetLevel = SaveManager.activeSave.scene;
            LoadingScreen.targetLevelName = SaveManager.activeSave.sceneName;

        }
        else // go to default position
        {
            //default to island scene
            Debug.LogFormat("Scene is Invalid: {0}", SaveManager.activeSave.scene);
            LoadingScreen.targetLevel = 4;
            LoadingScreen.targetLevelName = "IslandScene";
            // Marks the load as coming from an invalid position, so the start position is used.
            SaveManager.loadMask = SaveLoadMask.INVALID_POS_LOAD;
            Debug.Log("INVALID POSITION! LOAD START POSITION");

        }



        // The static LoadingScreen targets are set before scene 2 loads.
        SceneManager.LoadScene(2);
    }

    public void SocialButtonClick(int i)
    {
        // Indices 0–3 open fixed links; any other value does nothing.
        if (i == 0)//steam
        {
            Application.OpenURL("https://store.example/app/game/");
        }
        else if (i == 1)//discord
        {
            Application.OpenURL("https://chat.example/invite/community");
        }
        else if (i == 2)//youtube
        {
            Application.OpenURL("https://video.example/channel");
        }
        else if (i == 3)//twitter
        {
            Application.OpenURL("https://social.example/game");
        }


    }

    public void OpenLink(string link)
    {
        Application.OpenURL(link);
    }


    public void OpenSaves()
    {
        mainTarget.Priority = 0;
        customizerTarget.Priority = 0;
        // Priority 2 beats 0, so this camera goes live. cmOffset is switched so Update eases this
        // camera's offset.
        saveSlotsTarget.Priority = 2;
        cmOffset = saveSlotsTarget.gameObject.GetComponent<CinemachineCameraOffset>();

        playButton.SetActive(false);
        buttonParticles.Play();
        logoAnim.SetTrigger("FadeOut");
        // Both OpenSaves and NewSave use index 0, and StartGame uses index 1, so loadSounds needs
        // at least two entries.
        SoundManager.Play(loadSounds[0]);

        for (int i = 0; i < mainMenuGroup.Length; i++)
        {
            mainMenuGroup[i].SetActive(false);
        }
        // Invoke looks the method up by name, so renaming EnableSaveSlotGroup breaks this call
        // silently.
        Invoke("EnableSaveSlotGroup", 2.5f);
    }

    public void NewSave()
    {
        mainTarget.Priority = 0;
        customizerTarget.Priority = 2;
        saveSlotsTarget.Priority = 0;
        cmOffset = customizerTarget.gameObject.GetComponent<CinemachineCameraOffset>();
        SoundManager.Play(loadSounds[0]);
        EnableCustomizerGroup();

        Invoke("EnableControlGroup", 3f);
    }

    public void StartGame(bool newGame)
    {
        if(newGame)
        {
            // A new game stores the customizer's equipped cosmetics and saves them before loading.
            SaveManager.playerData.equipedIndexes = customizer.clothing.equippedCosmetics;
            SaveManager.loadMask = SaveLoadMask.NEW_GAME_LOAD;

            SaveManager.Save(SaveLoadMask.NEW_GAME_SAVE, true, true, false, "New Game MainMenu");
        }
        else
        {
            SaveManager.loadMask = SaveLoadMask.All;
        }

        SaveManager.loadIsSceneChange = false;

        PauseMenu.Instance.SetSettingsActive(false);
        SoundManager.Play(loadSounds[1]);


        for (int i = 0; i < mainMenuGroup.Length; i++)
        {
            mainMenuGroup[i].SetActive(false);
        }
        socialButtons.SetActive(false);

        screenFadeAnim.SetBool("ScreenFade", true);
        playButton.SetActive(false);
        buttonParticles.Play();
        logoAnim.SetTrigger("FadeOut");

        // Sets the camera's y target and speed so the camera drifts during DelayLoad's 0.7 s wait.
        LoadTransition();
        StartCoroutine(DelayLoad());

        ErrorLogger.LogMessage(string.Format("Loading File - {0}", SaveManager.activeSave.fileName));
    }

    public void LoadMainMenu()
    {
        mainTarget.Priority = 2;
        customizerTarget.Priority = 0;
        saveSlotsTarget.Priority = 0;
        cmOffset = mainTarget.gameObject.GetComponent<CinemachineCameraOffset>();

        DisableSaveSlotGroup();
        // The main menu UI comes back 3 s after the camera starts moving back.
        Invoke("EnableMainMenuGroup", 3f);
    }

    public void EnableMainMenuGroup()
    {
        socialButtons.SetActive(true);
        playButton.SetActive(true);
        logoAnim.SetTrigger("FadeIn");

        for (int i = 0; i < mainMenuGroup.Length; i++)
        {
            mainMenuGroup[i].SetActive(true);
        }
    }

    public void EnableControlGroup()
    {
        PauseMenu.Instance.SetSettingsActive(true);
        controlsGroup.SetActive(true);
    }

    public void EnableWhereFromGroup()
    {
        whereFromGroup.SetActive(true);
    }

    public void EnableCustomizerGroup()
    {
        customizerGroup.SetActive(true);
    }

    public void EnableSaveSlotGroup()
    {
        saveSlotGroup.SetActive(true);
    }

    public void DisableSaveSlotGroup()
    {
        saveSlotGroup.SetActive(false);
    }

    public void LoadTransition()
    {
        lookSpeed = 1.5f;
        loadTransition = true;

        // Update eases the active camera's y offset toward this value.
        y = -11f;
    }
}
