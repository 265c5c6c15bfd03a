/*
 * Fires collisionDestroy after a collision. It fires quickly when the hit is hard enough or when
 * the other body is a layer-13 object carrying this same component. Otherwise it fires after six
 * seconds, but only the first time. A Player struck at a speed above hitTriggerForce also takes
 * hitDamage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class Interactable_Collision : MonoBehaviour
{
    public UnityEvent collisionDestroy;

    public float collisionBreakForce = 4.5f;
    public float hitTriggerForce = 0.5f;
    public HitInformation hitDamage = new HitInformation();
    public bool triggered;
    
    private void OnCollisionEnter(Collision collision)
    {
        if (!enabled)
        {
            return;
        }
        bool isInteractable = collision.gameObject.layer == 13; // check if collision is another breakable object
        bool hasColScript = collision.gameObject.GetComponent<Interactable_Collision>() != null;
        bool hit = collision.relativeVelocity.magnitude > collisionBreakForce; //if collider hit world hard enough to break it

        if (collision.gameObject.tag == "Player")
        {

            if (collision.relativeVelocity.magnitude > hitTriggerForce)
            {
                collision.gameObject.GetComponent<Health>().TakeDamage(hitDamage);
                
            }
        }

        // Every hard hit starts its own 0.05-second countdown, even while another one is running.
        // The six-second countdown starts only while triggered is false, and OnEnable resets that
        // flag.
        if (isInteractable & hasColScript || hit)
        {
            StartCoroutine(Trigger(0.05f));
        }
        else if (!triggered)
        {
            StartCoroutine(Trigger(6f));
        }
    }


    public IEnumerator Trigger(float killTime)
    {
        triggered = true;

        // debug
        Debug.DrawRay(transform.position, Vector3.up * 3, Color.magenta);
        yield return new WaitForSeconds(killTime);

        collisionDestroy.Invoke();
    }

    private void OnEnable()
    {
        triggered = false;
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }
}
