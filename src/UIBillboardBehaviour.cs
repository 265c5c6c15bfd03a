/*
 * In edit mode and play mode, after other updates each frame, turns this object to face the same
 * way as the gameplay camera, keeping it parallel to the view rather than aimed at the camera.
 */
using UnityEngine;
using UnityEngine.UI;
[ExecuteAlways]
public class UIBillboardBehaviour : MonoBehaviour
{
    private Transform gameplayCameraTransform;

    void OnEnable()
    {
        gameplayCameraTransform = Singleton<CameraManager>.Instance.GetGameplayCameraTransform();
    }
    
    void OnDisable()
    {
        gameplayCameraTransform = null;
    }
    
    void LateUpdate()
    {
        if (gameplayCameraTransform)
            transform.LookAt(transform.position + gameplayCameraTransform.rotation * Vector3.forward,
                gameplayCameraTransform.rotation * Vector3.up);
    }
}
