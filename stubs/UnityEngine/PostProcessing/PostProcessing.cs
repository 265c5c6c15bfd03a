// Stand-in for the post-processing stack v1 (UnityEngine.PostProcessing): profiles keep their values; nothing is rendered.
using System;

namespace UnityEngine.PostProcessing
{
    /// <summary>Camera component holding the active profile.</summary>
    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }

    /// <summary>Base of every effect model: an on/off switch.</summary>
    [Serializable]
    public abstract class PostProcessingModel
    {
        public bool enabled;
    }

    /// <summary>Bloom effect.</summary>
    [Serializable]
    public class BloomModel : PostProcessingModel
    {
        /// <summary>Bloom parameters.</summary>
        [Serializable]
        public struct BloomSettings
        {
            public float intensity;
        }

        /// <summary>All bloom settings.</summary>
        [Serializable]
        public struct Settings
        {
            public BloomSettings bloom;
        }

        public Settings settings;
    }

    /// <summary>Chromatic aberration effect.</summary>
    [Serializable]
    public class ChromaticAberrationModel : PostProcessingModel
    {
        /// <summary>Aberration settings.</summary>
        [Serializable]
        public struct Settings
        {
            public float intensity;
        }

        public Settings settings;
    }

    /// <summary>Colour grading effect.</summary>
    [Serializable]
    public class ColorGradingModel : PostProcessingModel
    {
        /// <summary>Basic grading parameters.</summary>
        [Serializable]
        public struct BasicSettings
        {
            public float saturation;
        }

        /// <summary>All grading settings.</summary>
        [Serializable]
        public struct Settings
        {
            public BasicSettings basic;
        }

        public Settings settings;
    }

    /// <summary>Vignette effect.</summary>
    [Serializable]
    public class VignetteModel : PostProcessingModel
    {
    }

    /// <summary>Ambient occlusion effect.</summary>
    [Serializable]
    public class AmbientOcclusionModel : PostProcessingModel
    {
    }

    /// <summary>A profile: the effect models src reads and writes.</summary>
    public class PostProcessingProfile : ScriptableObject
    {
        public BloomModel bloom = new BloomModel();
        public ChromaticAberrationModel chromaticAberration = new ChromaticAberrationModel();
        public ColorGradingModel colorGrading = new ColorGradingModel();
        public VignetteModel vignette = new VignetteModel();
        public AmbientOcclusionModel ambientOcclusion = new AmbientOcclusionModel();
    }
}
