/*
 * Drops a held rigidbody when the player enters its trigger. After delay it removes all
 * constraints, pushes the body along its forward axis, optionally plays a clip, and destroys the
 * object four seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Trigger_StoneFall : MonoBehaviour
{
    public float delay = 0.1f;

    private Rigidbody rb;
    private AudioSource audioSource;

    public float forceAmount;

    public bool playSound;
    public AudioClip soundClip;

    // Use this for initialization
    void Start ()
    {
        rb = GetComponent<Rigidbody>();

        if (playSound)
        {
            audioSource = GetComponent<AudioSource>();
        }

    }

    private void OnTriggerEnter(Collider other)
    {
        // Only objects tagged "Player" start the fall, and each such entry starts another
        // coroutine.
        if (other.gameObject.tag == "Player")
        {
            StartCoroutine("TriggerObject");
        }
    }

    IEnumerator TriggerObject()
    {
        yield return new WaitForSeconds(delay);

        rb.constraints = RigidbodyConstraints.None;
        rb.AddForce(transform.forward * forceAmount);

        if (playSound)
        {
            audioSource.PlayOneShot(soundClip);
        }

        yield return new WaitForSeconds(4f);

        Destroy(this.gameObject);
    }

    /// <summary>
    /// Enables the component while one of its renderers is visible to a camera and disables it
    /// otherwise.
    /// </summary>
    void OnBecameVisible()
    {
        enabled = true;
    }

    void OnBecameInvisible()
    {
        enabled = false;
    }
}
