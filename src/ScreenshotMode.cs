/*
 * Runs a screenshot mode that swaps the main camera's post-processing profile for a private copy,
 * adjusts depth of field, hides the gameplay UI and puts the player into the Screenshot state.
 * EnterScreenshotMode stores the camera's current profile in previousProfile and
 * ExitScreenshotMode restores it, so exiting does nothing unless entering ran first.
 * TakeScreenshot hides every overlay and, when Steam is initialised, asks Steam to capture the
 * frame; a coroutine brings the overlays back half a second later. The other public methods are UI
 * handlers that toggle effects on the copied profile, step the focus values within clamped ranges
 * and set the building fade level.
 */
using Cinemachine;
using Flow.Can;
using Flow.Statue;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.PostProcessing;

public class ScreenshotMode : MonoBehaviour
{
    public PostProcessingProfile postProccess;
    public DepthOfFieldEffect dofEffect;

    public Toggle_Elements ambOccToggleElement;
    public Toggle_Elements colourToggleElement;
    public Toggle_Elements vigToggleElement;

    public GameObject screenshotUIGroup;
    public GameObject[] turnOffUI;
    public GameObject[] hideScreenshotUI;
    public GameObject frameRateHolder;

    string folderPath = System.IO.Directory.GetCurrentDirectory() + "/Screenshots/";
    private bool uiActive = true;


    /// <summary>
    /// Set by the first instance to wake; later instances leave it unchanged but still run their
    /// own setup.
    /// </summary>
    public static ScreenshotMode Instance
    {
        get;
        private set;
    }

    public bool screenshotModeActive;
    public CinemachineCameraOffset camOffset;
    public CinemachineRecomposer camRecompose;

    private Vector3 camOffsetValue;
    private PostProcessingProfile previousProfile;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }

        // Replaces the assigned profile with a clone, so the effect toggles change this copy and
        // not the shared asset.
        postProccess = Instantiate(postProccess);
    }

    void Start()
    {
        screenshotModeActive = false;
        // Both camera components are read from the scene object named "CM Camera", which must
        // exist by the time Start runs.
        camOffset = GameObject.Find("CM Camera").GetComponent<CinemachineCameraOffset>();
        camRecompose = GameObject.Find("CM Camera").GetComponent<CinemachineRecomposer>();
        camOffsetValue = camOffset.m_Offset;

        // All effects on the cloned profile start switched off.
        ToggleAmbOcclusion(false);
        ToggleGrading(false);
        ToggleVignette(false);
        ToggleDOF(false);
    }

    // screenshot mode
    public void EnterScreenshotMode()
    {
        // Looks up the entry registered as "Main Camera New" and reads the PostProcessingBehaviour
        // from its Item1.
        PostProcessingBehaviour postProc = NamedSingleton.namedSingletons["Main Camera New"].Item1.GetComponent<PostProcessingBehaviour>();
        // Saved so ExitScreenshotMode can restore it; a non-null value also tells Exit that Enter
        // has run.
        previousProfile = postProc.profile;
        postProc.profile = postProccess;

        ambOccToggleElement.Disable();
        colourToggleElement.Disable();
        vigToggleElement.Disable();

        ToggleDOF(true);
        ToggleAmbOcclusion(false);
        ToggleGrading(false);
        ToggleVignette(false);

        dofEffect.focusRange = 95f;
        dofEffect.focusDistance = 39f;

        // Sets the time scale to 1, so the scene runs at normal speed even if it was paused
        // before.
        Time.timeScale = 1f;

        frameRateHolder.SetActive(true);

        Singleton<Player>.Instance.ChangeState(States.Screenshot);

        screenshotModeActive = true;

        screenshotUIGroup.SetActive(true);

        for (int i = 0; i < turnOffUI.Length; i++)
        {
            turnOffUI[i].gameObject.SetActive(false);         
        }
    }

    public void ExitScreenshotMode()
    {
        // Returns early when there was no matching Enter, or on a second Exit, because
        // previousProfile is cleared at the end.
        if (!previousProfile) return;

        ToggleAmbOcclusion(false);
        ToggleGrading(false);
        ToggleVignette(false);
        ToggleDOF(false);

        frameRateHolder.SetActive(true);

        // Forces the UI back to visible, so a hidden state from screenshot mode does not carry
        // over.
        ToggleUIVisibility(true);
        dofEffect.focusRange = 40f;
        dofEffect.focusDistance = 34f;
        Time.timeScale = 1f;
        screenshotModeActive = false;

        screenshotUIGroup.SetActive(false);

        for (int i = 0; i < turnOffUI.Length; i++)
        {
            turnOffUI[i].gameObject.SetActive(true);
            
        }

        PostProcessingBehaviour postProc = NamedSingleton.namedSingletons["Main Camera New"].Item1.GetComponent<PostProcessingBehaviour>();
        postProc.profile = previousProfile;
        previousProfile = null;
    }

    public void TakeScreenshot()
    {
        for (int i = 0; i < hideScreenshotUI.Length; i++)
        {
            hideScreenshotUI[i].gameObject.SetActive(false);
        }

        screenshotUIGroup.SetActive(false);
        frameRateHolder.SetActive(false);

        Cursor_Manager.Instance.SetCursor(CursorTypes.None);

        // *****-----*****-----*****-----*****STEAM API TAKING SCREENSHOTS*****-----*****-----*****-----**** //

        if (SteamManager.Initialized)
        {
            // Capture is left to Steam. Without an initialised Steam client no image is taken
            // here, but the UI still hides and comes back.
            Steamworks.SteamScreenshots.TriggerScreenshot();
        }

        // Started by name; the 0.5 s wait inside keeps the overlays hidden while the capture
        // happens.
        StartCoroutine("TurnOnScreenshotUI");
    }

    IEnumerator TurnOnScreenshotUI()
    {
        yield return new WaitForSeconds(0.5f);

        // Restores the group only if screenshot mode is still active, and the other overlays only
        // if the user had not hidden them.
        screenshotUIGroup.SetActive(screenshotModeActive);
        frameRateHolder.SetActive(uiActive);
        Cursor_Manager.Instance.SetCursor(CursorTypes.Normal);

        for (int i = 0; i < hideScreenshotUI.Length; i++)
        {
            hideScreenshotUI[i].gameObject.SetActive(uiActive);
        }
    }

    public void ResetCamera()
    {
        CameraController.Instance.ResetCamera();
    }

    /// <summary>
    /// False flips visibility and true always shows. Hiding affects the frame-rate display, each
    /// child of screenshotUIGroup and each hideScreenshotUI object, but not the group itself.
    /// </summary>
    public void ToggleUIVisibility(bool forceToggle)
    {
        if (!forceToggle)
        {
            uiActive = !uiActive;
        }
        else
        {
            uiActive = true;
        }

        if (uiActive)
        {
            frameRateHolder.SetActive(true);

            for (int i = 0; i < screenshotUIGroup.transform.childCount; i++)
            {
                screenshotUIGroup.transform.GetChild(i).gameObject.SetActive(true);
            }

            for (int i = 0; i < hideScreenshotUI.Length; i++)
            {
                hideScreenshotUI[i].gameObject.SetActive(true);
            }
        }
        else
        {
            frameRateHolder.SetActive(false);

            for (int i = 0; i < screenshotUIGroup.transform.childCount; i++)
            {
                screenshotUIGroup.transform.GetChild(i).gameObject.SetActive(false);
            }

            for (int i = 0; i < hideScreenshotUI.Length; i++)
            {
                hideScreenshotUI[i].gameObject.SetActive(false);
            }
        }
    }

    public void ToggleDOF(bool b)
    {
        dofEffect.enabled = b;
    }

    /// <summary>
    /// Re-enables depth of field at a focus range of 300, the upper clamp used by PlusDOF and
    /// MinusDOF.
    /// </summary>
    public void ResetDOF()
    {
        dofEffect.enabled = true;
        dofEffect.focusRange = 300f;
    }

    public void ToggleVignette(bool b)
    {
        postProccess.vignette.enabled = b;
    }

    public void ToggleAmbOcclusion(bool b)
    {
        postProccess.ambientOcclusion.enabled = b;
    }

    public void ToggleGrading(bool b)
    {
        postProccess.colorGrading.enabled = b;
    }

    public void PlusDOF()
    {
        // Steps by 40 within 20 to 300: 280 becomes 320 and is clamped to 300, and MinusDOF from
        // 300 gives 260.
        dofEffect.focusRange += 40f;

        dofEffect.focusRange = Mathf.Clamp(dofEffect.focusRange, 20f, 300f);
    }

    public void MinusDOF()
    {
        dofEffect.focusRange -= 40f;

        dofEffect.focusRange = Mathf.Clamp(dofEffect.focusRange, 20f, 300f);
    }

    public void upDOF()
    {
        // Steps by 10 within 0 to 100: from the entry value of 39, upDOF gives 49 and downDOF
        // gives 29.
        dofEffect.focusDistance += 10f;
        dofEffect.focusDistance = Mathf.Clamp(dofEffect.focusDistance, 0f, 100f);
    }

    public void downDOF()
    {
        dofEffect.focusDistance -= 10f;
        dofEffect.focusDistance = Mathf.Clamp(dofEffect.focusDistance, 0f, 100f);
    }

    public void HideLevel(int i)
    {
        Building.globalFadeLevel = i;
    }

    public void DisableLevelHide()
    {
        // HideLevel stores whatever value the caller passes; this method sets it back to 4.
        Building.globalFadeLevel = 4;
    }
}
