/*
 * Applies the Animator's root motion to a parent transform by adding each frame's position delta
 * and copying the root rotation.
 */
using UnityEngine;

public class RootMotionHelper : MonoBehaviour {
    public Transform parentTransform;
    public Animator anim;

    private void OnAnimatorMove() {
        parentTransform.position += anim.deltaPosition;
        parentTransform.rotation = anim.rootRotation;
    }
}
