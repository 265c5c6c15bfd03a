/*
 * At Start, finds the camera registered as Main Camera New, writes bloomAmount into its
 * post-processing bloom intensity and fogAmount into the global fog density.
 */
using UnityEngine;
using UnityEngine.PostProcessing;

public class SceneEffectsManager : MonoBehaviour
{
    public float fogAmount;
    public float bloomAmount;

    // Start is called before the first frame update
    void Start() { SetEffects(); }

    private void SetEffects()
    {
        PostProcessingProfile profile = NamedSingleton.namedSingletons["Main Camera New"].Item1.GetComponent<PostProcessingBehaviour>().profile;
        BloomModel.Settings bloomSettings = profile.bloom.settings;
        bloomSettings.bloom.intensity = bloomAmount;
        // The settings are read as a copy, so the change only reaches the profile once assigned
        // back.
        profile.bloom.settings = bloomSettings;
        RenderSettings.fogDensity = fogAmount;

    }
}
