/*
 * Spins a rigidbody wheel about its local X axis while Up or Down is held, and writes its scaled,
 * clamped spin rate into a material float each frame.
 */
using UnityEngine;

public class ExampleWheelController : MonoBehaviour
{
    public float acceleration;

    public Renderer motionVectorRenderer;

    private Rigidbody m_Rigidbody;

    private static class Uniforms
    {
        internal static readonly int _MotionAmount = Shader.PropertyToID("_MotionAmount");
    }

    private void Start()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
        // Raises the spin cap to 100, the same divisor used in Update.
        m_Rigidbody.maxAngularVelocity = 100f;
    }

    private void Update()
    {
        if (Input.GetKey(KeyCode.UpArrow))
        {
            m_Rigidbody.AddRelativeTorque(new Vector3(-1f * acceleration, 0f, 0f), ForceMode.Acceleration);
        }
        else if (Input.GetKey(KeyCode.DownArrow))
        {
            m_Rigidbody.AddRelativeTorque(new Vector3(1f * acceleration, 0f, 0f), ForceMode.Acceleration);
        }
        // Negated so Up-arrow spin, which is negative x, gives a positive amount; for example, x =
        // -30 gives 0.3, which is then clamped to 0.25.
        float value = ((0f - m_Rigidbody.angularVelocity.x) / 100f);
        // Unity's bool conversion skips a renderer that is unassigned or destroyed.
        if ((bool)motionVectorRenderer)
        {
            motionVectorRenderer.material.SetFloat(Uniforms._MotionAmount, Mathf.Clamp(value, -0.25f, 0.25f));
        }
    }
}
