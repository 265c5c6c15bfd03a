/*
 * Adds the Animator's root-motion position and rotation deltas into shared PlayerInfo fields on
 * every OnAnimatorMove.
 */
using UnityEngine;

public class PlayerAnimatorHelper : MonoBehaviour
{
    public Animator anim;

    void Awake()
    {
        anim = GetComponent<Animator>();
    }
    private void OnAnimatorMove()
    {
        PlayerInfo.animatorPosDelta += anim.deltaPosition;
        PlayerInfo.animatorRotDelta = anim.deltaRotation * PlayerInfo.animatorRotDelta;
    }
}
