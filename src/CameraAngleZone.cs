/*
 * Trigger volume that hands its offset, tilt, pan, dutch and zoom speed to CameraController while
 * a collider tagged Player is inside, then ends the zone and resets the camera when it leaves.
 */
using UnityEngine;

public class CameraAngleZone : MonoBehaviour
{
    public Vector3 cameraOffset;
    public float tilt;
    public float pan;
    public float dutch;
    public float zoomSpeed = 70;
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            CameraController.Instance.SetCameraAngleZone(cameraOffset, tilt, pan, dutch, zoomSpeed);
        }
    }
    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            CameraController.Instance.EndCameraAngleZone();
            CameraController.Instance.ResetCamera();
        }
    }
}
