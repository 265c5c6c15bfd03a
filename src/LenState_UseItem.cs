/*
 * A MonoBehaviour whose Start and Update methods are empty, so it does nothing at runtime.
 */
using KinematicCharacterController;
using UnityEngine;
using UnityEngine.InputSystem;

public class LenState_UseItem : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}
