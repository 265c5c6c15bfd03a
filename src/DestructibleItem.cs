/*
 * Breaks an object into pieces. StartDeath switches off the intact object's hit colliders and
 * enables collision and non-kinematic physics on each child under collidersParent. If a force is
 * set, it throws those children outward from this object's position. It then disables the hurtbox,
 * stops the audio, and ends and hides the interaction cursor. Next it removes children that have
 * neither a Collider nor a ParticleSystem, plays the death sound and drops resources from every
 * end spawn point. Finally it schedules TurnOffColliders after destroyTime seconds to freeze the
 * leftover pieces in place.
 */
using UnityEngine;
using UnityEngine.AI;
using Stem;

public class DestructibleItem : MonoBehaviour
{

    /// <summary>
    /// Seconds the loose pieces keep simulating before TurnOffColliders disables their colliders
    /// and makes their rigidbodies kinematic again.
    /// </summary>
    [SerializeField]
    private float destroyTime = 3f;
    [SerializeField]
    private float explosionForce;
    [SerializeField]
    private float explosionRadius;

    [SerializeField, SoundID]
    private ID deathEnd = ID.None;
    [SerializeField]
    private Collider[] hitCols = new Collider[] { };

    [SerializeField]
    private Transform collidersParent;

    [SerializeField]
    private ResourceSpawnPoint[] endSpawnPoints = new ResourceSpawnPoint[] { };

    [SerializeField]
    private InteractableObject cursorChanger;
    [SerializeField]
    private Hurtbox hurtBox;
    [SerializeField]
    private AudioSource audioSource;

    public void StartDeath()
    {

        for (int i = 0; i < hitCols.Length; i++)
        {
            hitCols[i].enabled = false;
        }
        for (int i = 0; i < collidersParent.childCount; i++)
        {
            if(collidersParent.GetChild(i).GetComponent<Collider>())
            {
                collidersParent.GetChild(i).GetComponent<Collider>().enabled = true;
            }
            if(collidersParent.GetChild(i).GetComponent<Rigidbody>())
            {
                collidersParent.GetChild(i).GetComponent<Rigidbody>().isKinematic = false;
                // A zero force leaves the pieces to fall under gravity alone; otherwise the push
                // weakens with each piece's distance from this object's center, out to
                // explosionRadius.
                if(explosionForce != 0)
                collidersParent.GetChild(i).GetComponent<Rigidbody>().AddExplosionForce(explosionForce, transform.position, explosionRadius);
            }
        }
        if (hurtBox)
        {
            hurtBox.enabled = false;
        }

        if (audioSource)
        {
            audioSource.Stop();
        }

        if (cursorChanger)
        {
            cursorChanger.EndInteraction();
            cursorChanger.gameObject.SetActive(false);
        }

        DestroyParts();
        SpawnResources();
        // Invoke finds the method by its name string, so renaming TurnOffColliders would quietly
        // stop the pieces from being frozen.
        Invoke("TurnOffColliders", destroyTime);
    }


    public void SpawnResources()
    {
        SoundManager.Play3D(deathEnd, transform.position);

        foreach (ResourceSpawnPoint spawn in endSpawnPoints)
        {
            spawn.SpawnResources(transform, false);
        }
    }

    private void TurnOffColliders()
    {
        for (int i = 0; i < collidersParent.childCount; i++)
        {
            if (collidersParent.GetChild(i).GetComponent<Collider>())
            {
                collidersParent.GetChild(i).GetComponent<Collider>().enabled = false;
            }

            if (collidersParent.GetChild(i).GetComponent<Rigidbody>())
            {
                collidersParent.GetChild(i).GetComponent<Rigidbody>().isKinematic = true;
            }
        }
    }
    private void DestroyParts()
    {
        for (int i = 0; i < collidersParent.childCount; i++)
        {
            if (!collidersParent.GetChild(i).GetComponent<Collider>() && !collidersParent.GetChild(i).GetComponent<ParticleSystem>()) //destroy any mesh that is not going to be used after break
            {
                Destroy(collidersParent.GetChild(i).gameObject);
            }
        }
    }

}
