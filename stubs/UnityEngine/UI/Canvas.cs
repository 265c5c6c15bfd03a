// Stand-in for the Unity engine (UnityEngine): Canvas, CanvasGroup and RenderMode; nothing is drawn.
namespace UnityEngine
{
    /// <summary>How a canvas is placed on screen.</summary>
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    /// <summary>The root of a UI tree; keeps how it is shown.</summary>
    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }

        public Camera worldCamera { get; set; }
    }

    /// <summary>Fades and locks a UI subtree as one.</summary>
    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;

        public bool interactable { get; set; } = true;
    }
}
