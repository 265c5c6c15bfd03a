// Stand-in for Cinemachine: the virtual camera and its extensions keep their values; nothing is rendered.
using System;
using UnityEngine;

namespace Cinemachine
{
    /// <summary>A virtual camera; the live one is the enabled camera of highest priority.</summary>
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public int m_Priority = 10;

        public int Priority
        {
            get => m_Priority;
            set => m_Priority = value;
        }

        public void OnTargetObjectWarped(Transform target, Vector3 positionDelta)
        {
        }
    }

    /// <summary>Moves the camera by an offset in its own space.</summary>
    public class CinemachineCameraOffset : MonoBehaviour
    {
        public Vector3 m_Offset = Vector3.zero;
    }

    /// <summary>Adds tilt, pan and dutch to the camera's composition.</summary>
    public class CinemachineRecomposer : MonoBehaviour
    {
        public float m_Tilt;
        public float m_Pan;
        public float m_Dutch;
        public float m_FollowAttachment = 1f;
    }

    /// <summary>Keeps the follow target at a place on screen.</summary>
    public class CinemachineFramingTransposer : MonoBehaviour
    {
    }

    /// <summary>The shape and strength of a camera shake.</summary>
    [Serializable]
    public class CinemachineImpulseDefinition
    {
        public float m_AmplitudeGain = 1f;
    }

    /// <summary>Sends camera shakes.</summary>
    public class CinemachineImpulseSource : MonoBehaviour
    {
        public CinemachineImpulseDefinition m_ImpulseDefinition = new CinemachineImpulseDefinition();

        public void GenerateImpulse(float force)
        {
        }
    }
}
