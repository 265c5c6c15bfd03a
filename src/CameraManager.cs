using UnityEngine;

/// <summary>
/// Scene singleton that knows the gameplay camera, for UI that has to face it.
/// </summary>
public class CameraManager : Singleton<CameraManager>
{
    public Camera gameplayCamera;

    public Transform GetGameplayCameraTransform()
    {
        return gameplayCamera.transform;
    }
}
