// Stand-in for the Unity engine (UnityEngine): animation assets (clips, controllers) and state machine behaviours.
namespace UnityEngine
{
    /// <summary>An animation clip: its name and length in seconds.</summary>
    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
    }

    /// <summary>An animator controller asset.</summary>
    public class RuntimeAnimatorController : Object
    {
    }

    /// <summary>A controller that swaps clips of another controller.</summary>
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
    }

    /// <summary>Script on an animator state; the stand-in runs no state machine, so its callbacks are never called by the engine.</summary>
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }
}
