/*
 * Moves the player between scenes through trigger volumes and places them on arrival. Entering the
 * trigger stores the target build index in destinationLevel and asks GameManager to load that
 * scene. When any scene finishes loading, each LoadLevel compares the stored index with its own
 * scene, and a match with an exit point moves the player there. Awake also applies this level's
 * bloom intensity to the post-processing profile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.PostProcessing;
using Stem;

public class LoadLevel : MonoBehaviour
{
    private int thisLevel;
    /// <summary>
    /// Static, -1 meaning no target; read by the LoadLevel in the next scene to place the player,
    /// which clears it.
    /// </summary>
    public static int destinationLevel = -1;
    public int loadLevel;
    public Transform exitPoint;
    public TOD_Sky skyScript;
    public Animator sceneFade;
    public PostProcessingProfile postProcessing;
    public float levelBloomAmount;
    public float volumeFadeSpeed = 1;
    [Header("Level Audio Settings")]
    [SoundID] public ID levelJingle;
    private float fadeTo;
    private float fadeAmount;

    private void Awake()
    {
        // Cached in Awake so LevelLoaded can compare the target against this object's own scene.
        thisLevel = SceneManager.GetActiveScene().buildIndex;
        sceneFade = Camera.main.transform.GetComponentInChildren<InventoryUI>(true).screenFade;
        skyScript = Singleton<GameManager>.Instance.skyDome;

        // The bloom settings are edited on a local copy and then assigned back to the profile.
        BloomModel.Settings bloomSettings = postProcessing.bloom.settings; 
        postProcessing.bloom.enabled = true;
        bloomSettings.bloom.intensity = levelBloomAmount;
        postProcessing.bloom.settings = bloomSettings;

        UnityEngine.SceneManagement.SceneManager.sceneLoaded += LevelLoaded;
    }

    void OnDestroy()
    {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded -= LevelLoaded;
    }

    void LevelLoaded(Scene s, LoadSceneMode model)
    {
        // A matching object without an exit point leaves the player in place and the target still
        // set.
        if(LoadLevel.destinationLevel == this.thisLevel && this.exitPoint)
        {
            PlayerInfo.motor.SetPositionAndRotation(this.exitPoint.position, this.exitPoint.rotation, true);
            LoadLevel.destinationLevel = -1;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.tag == "Player")
        {
            LoadLevel.destinationLevel = this.loadLevel;
            Singleton<GameManager>.Instance.LoadScene(loadLevel, SaveLoadMask.LEVEL_INFO);
        }
    }

    void FadeAllAudio()
    {

    }

    /// <summary>
    /// Waits 1.4 seconds, records the current time of day as the exit time in the active scene's
    /// save entry, then loads the scene by index.
    /// </summary>
    public IEnumerator LoadTheLevel(int levelNumber)
    {
        yield return new WaitForSeconds(1.4F);

        //Mark level exit time based on TOD
        Debug.LogFormat("LEVEL EXIT TIME");
        SaveManager.activeSave.levels[SceneManager.GetActiveScene().name].timeLevelExited = (TimeData.currentTime);
        
        SceneManager.LoadScene(levelNumber);
    }
}
