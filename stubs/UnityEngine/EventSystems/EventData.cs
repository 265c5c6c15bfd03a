// Stand-in for the Unity engine (UnityEngine.EventSystems): event data and raycast results.
namespace UnityEngine.EventSystems
{
    /// <summary>Data of a UI event.</summary>
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    /// <summary>Data of a pointer event: where the pointer is, which button, whether it drags.</summary>
    public class PointerEventData : BaseEventData
    {
        /// <summary>Mouse button of the event.</summary>
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }

        public InputButton button { get; set; }

        public bool dragging { get; set; }
    }

    /// <summary>One UI object under the pointer.</summary>
    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }

        public float distance;
    }
}
