/*
 * Plays the clip in animatingStateClip on the animator's "Override" layer, holds the character
 * still, and returns to Grounded once the clip's length has passed.
 */
using UnityEngine;
using KinematicCharacterController;

[System.Serializable]
public class LenState_Animating : LenState_Base
{
    public override States state => States.Animating;
    public float endTime;

    public override void Enter()
    {
        // The end time is fixed on entry from the clip length. Example: a 1.5 s clip entered at
        // time 10 ends just after 11.5.
        endTime = Time.time + PlayerInfo.animatingStateClip.length;

        base.Enter();

        Animator curAnim = Player.Instance.animator;
        string stateName = PlayerInfo.animatingStateClip.name;
        int overrideLayer = curAnim.GetLayerIndex("Override");
        curAnim.CrossFade(stateName, 0.1f, overrideLayer);
    }

    public override void HandleState()
    {
        // Check if the animation we were playing has ended.
        if (Time.time > endTime)
        {
            Player.Instance.ChangeState(States.Grounded);
        }
    }

    public override void UpdateVelocity(ref Vector3 currentVelocity, float deltaTime)
    {
        // Prevents you from moving while you animate.
        currentVelocity = Vector3.zero;
    }
}
