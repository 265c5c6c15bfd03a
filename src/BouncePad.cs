/*
 * Pushes the player upward through this trigger: entering applies bounceForce, plays a sound at
 * the pad and fires onBounce, while staying applies stayForce. With airboneOnly set, a player not
 * in the Airborne state is skipped.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using Stem;

public class BouncePad : MonoBehaviour
{
    public bool airboneOnly = true;
    public int bounceForce = 20;
    public int stayForce = 20;
    public UnityEvent onBounce;
    [SoundID]
    public ID bounceSound;

    private void OnTriggerEnter(Collider other)
    {
        // Colliders on any other layer are ignored.
        if (other.gameObject.layer == Player.layer)
        {
            if (airboneOnly && Player.Instance.currentState.state != States.Airborne)
            {
                return;
            }

            float yspeed = Mathf.Abs(Player.Instance.motor.Velocity.y);

            Player.Instance.AddExternalForce(Vector3.up * bounceForce, false, true);

            SoundManager.Play3D(bounceSound, transform.position);

            if(onBounce != null)
            {
                onBounce.Invoke();
            }
        }
    }
    /// <summary>
    /// Unity calls this on each physics step the player stays inside, so stayForce is applied
    /// repeatedly rather than once.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        if (other.gameObject.layer == Player.layer)
        {
            if (airboneOnly && Player.Instance.currentState.state != States.Airborne)
            {
                return;
            }
            float yspeed = Mathf.Abs(Player.Instance.motor.Velocity.y);

            Player.Instance.AddExternalForce(Vector3.up * stayForce, false, true);
        }
    }

}
