/*
 * Asset holding one QualityPreset of default graphics values: shadows, frame-rate cap, quality
 * level and shadow-map resolution, plus terrain object density, draw distance and shadow casting.
 */
using UnityEngine;
[CreateAssetMenu(fileName = "Setting Preset")]
public class SettingPreset : ScriptableObject
{
    public QualityPreset preset;
}
[System.Serializable]
public class QualityPreset
{
    public int shadows = 2;
    public int frameRateCapIndex = 3;
    public int qualitySettingIndex = 2;
    public float terrainObjectDensity = 0.035f;
    public float terrainObjectDistance = 75f;
    public bool terrainCastShadow = true;
    public int shadowMapResIndex = 3;
}
