// Stand-in for Next-Gen Soft Shadows (NGSS): NGSS_Directional keeps its shadow settings; nothing is drawn.
using UnityEngine;

/// <summary>Soft shadows of a directional light: resolution and softness are kept.</summary>
public class NGSS_Directional : MonoBehaviour
{
    /// <summary>Shadow map size.</summary>
    public enum ShadowMapResolution
    {
        Low = 1024,
        Med = 2048,
        High = 4096,
        Ultra = 8192
    }

    public ShadowMapResolution NGSS_SHADOWS_RESOLUTION = ShadowMapResolution.Med;
    public float NGSS_SHADOWS_SOFTNESS = 1f;
}
