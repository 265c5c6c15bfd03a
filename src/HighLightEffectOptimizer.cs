/*
 * Applies one fixed set of HighlightEffect settings to an object and its active children, leaving
 * each effect enabled but not highlighted.
 */
using HighlightPlus;
using UnityEngine;

public static class HighLightEffectOptimizer
{
    public static void Optimize(GameObject go)
    {
        HighlightEffect[] hs = go.GetComponentsInChildren<HighlightEffect>();
        for (int i = 0; i < hs.Length; i++)
        {
            OptimizeHighlight(hs[i]);
        }
    }

    private static void OptimizeHighlight(HighlightEffect h)
    {
        h.enabled     = true;
        h.highlighted = false;

        h.GPUInstancing      = false;
        h.outlineQuality     = QualityLevel.Medium;
        h.outlineWidth       = 0.08f;
        h.glowQuality        = QualityLevel.Medium;
        h.glowBlendPasses    = false;
        // Keeps only the first glow pass when more than one is set; null or single-pass arrays are
        // left as they are.
        if (h.glowPasses is { Length: > 1 }) h.glowPasses = new[] { h.glowPasses[0], };

        if (h.effectGroup == EffectGroup.None) h.combineMeshes = false;
    }
}
