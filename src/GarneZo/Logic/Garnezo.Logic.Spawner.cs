/*
 * Mechanism that, on activation or TriggerSpawn, runs a coroutine that plays the particle and
 * sound once, then walks spawns in order, waiting out each entry's delay and instantiating at its
 * transform. spawnedObject takes priority; only when it is unset is spawnedRigidBody spawned and
 * pushed forward.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Stem;

namespace GarneZo.Logic
{
[RequireComponent(typeof(AudioSource))]
public class Spawner : Mechanism
{
	[Header("Spawn Settings")]
	public GameObject spawnedObject;
	public Rigidbody spawnedRigidBody;
	public ParticleSystem spawnParticle;
	[SoundID]
	public ID spawnSound;
	public float spawnVel = 5;
	
	public SpawnInfo[] spawns;

	public bool useCustomRotation;
	public Vector3 customRotation;

	

	protected override void Awake(){}

	protected override void Activate()
	{
		// Each call starts its own coroutine, so overlapping activations run side by side.
		StartCoroutine(Spawn());
	}

	public void TriggerSpawn()
	{
		StartCoroutine(Spawn());
	}

	private IEnumerator Spawn()
    {
		if (spawnParticle)
			spawnParticle.Play();

		SoundManager.Play3D(spawnSound, transform.position);


		foreach(SpawnInfo info in spawns)
        {
            // A delay counts from the previous spawn, not from activation: delays of 1 and 2 place
            // spawns at 1s and 3s.
            if (info.delay > 0)
            {
				float wait = 0;

				wait = Time.time + info.delay;

                while (Time.time < wait)
					yield return null;
            }
			


			// customRotation is Euler degrees and replaces the spawn point's rotation.
			Quaternion rotation = !useCustomRotation ? info.spawnPos.rotation : Quaternion.Euler(customRotation);


			if (spawnedObject)
            {
				Instantiate(spawnedObject, info.spawnPos.position, rotation);
            }
			else if (spawnedRigidBody)
            {
				Rigidbody rb = Instantiate(spawnedRigidBody, info.spawnPos.position, rotation);

				// The impulse follows the spawn point's forward, not the chosen rotation, scaled
				// by spawnVel.
				rb.AddForce(info.spawnPos.forward * spawnVel, ForceMode.Impulse);
				
			}
        }

    }
	
}


/// <summary>
/// Read-only per-spawn settings, set in the Inspector.
/// </summary>
[Serializable]
public class SpawnInfo 
{
	public Transform spawnPos { get { return _spawnPos; } }
	public float delay { get { return _delay; } }

	[SerializeField]
	Transform _spawnPos;
	[SerializeField]
	float _delay;
}

}
