// Stand-in for Highlight Plus (HighlightPlus): HighlightEffect keeps its settings; nothing is drawn.
using System;
using UnityEngine;

namespace HighlightPlus
{
    /// <summary>Render quality of an effect.</summary>
    public enum QualityLevel
    {
        Fastest,
        High,
        Highest,
        Medium
    }

    /// <summary>Which objects an effect treats as one.</summary>
    public enum EffectGroup
    {
        None,
        Children
    }

    /// <summary>One pass of the glow.</summary>
    [Serializable]
    public struct GlowPassData
    {
    }

    /// <summary>Outline, glow and hit flash of an object; the values are kept.</summary>
    public class HighlightEffect : MonoBehaviour
    {
        public bool highlighted;
        public bool GPUInstancing = true;
        public bool combineMeshes;
        public EffectGroup effectGroup = EffectGroup.None;
        public Color outlineColor = Color.black;
        public float outlineWidth = 0.45f;
        public QualityLevel outlineQuality = QualityLevel.High;
        public QualityLevel glowQuality = QualityLevel.High;
        public bool glowBlendPasses = true;
        public GlowPassData[] glowPasses = new GlowPassData[0];
        public Color innerGlowColor = Color.white;

        public void HitFX(Color color, float fadeOutDuration, float initialIntensity = 1f)
        {
        }
    }
}
