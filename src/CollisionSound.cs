/*
 * Plays a 3D sound at this object's position when a collision's relative speed is above a
 * threshold, then blocks repeats until a cooldown runs out. Update first waits out startDelay,
 * then counts soundRepeatTime down while soundOn is set and clears it at zero. Collisions in the
 * first second after level load are ignored.
 */
using UnityEngine;
using Stem;

// check for collision with another object and play a sound if that object hits hard enough
public class CollisionSound : MonoBehaviour
{
	public float minimumForceAmount = 0.4f;
	[SoundID]
	public ID sound;
	public float soundRepeatTime = 0.5f;
	public float startDelay = 1;
	float curRepeatTime;
	public bool soundOn;
	float delay;
	bool delayed;

	void Start()
	{
		delay = startDelay;
		delayed = true;
		curRepeatTime = soundRepeatTime;
	}
	void Update()
	{
		if(delayed)
		{
			delay -= Time.deltaTime;
			if (delay <= 0)
			{
				delayed = false;
			}
			else
			{
				return;
			}
		}
		if (soundOn && !delayed)
		{
			curRepeatTime -= Time.deltaTime;
			if (curRepeatTime <= 0)
			{
				soundOn = false;
				curRepeatTime = soundRepeatTime;
			}
		}
	}
	void OnCollisionEnter(Collision collision)
	{
		if (collision.relativeVelocity.magnitude > minimumForceAmount && !soundOn)
        {
			if (Time.timeSinceLevelLoad <= 1) return;

			SoundManager.Play3D(sound, transform.position);
			soundOn = true;
		}
	}
}
