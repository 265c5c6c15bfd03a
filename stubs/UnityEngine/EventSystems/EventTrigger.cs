// Stand-in for the Unity engine (UnityEngine.EventSystems): EventTrigger (only named by a using static).
namespace UnityEngine.EventSystems
{
    /// <summary>A component that maps UI events to listeners set in the scene.</summary>
    public class EventTrigger : MonoBehaviour
    {
    }
}
