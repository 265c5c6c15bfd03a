/*
 * Dims or restores a directional light as the object tagged PlayerAudio moves between trigger
 * zones. Entering a zone makes it the static current zone and sets the static target intensity:
 * the dark level for a Corrupt zone, otherwise the default read from the light in Awake. Only the
 * current zone's Update then steps the light toward that target.
 */
using UnityEngine;

public class CaveAmbienceZone : MonoBehaviour
{
	public CaveAmbience thisZone;
	static GameObject curZone;

	public Light mainDirectionalLight;
	public static float fadeSpeed = 0.06f;
	public static float lightBright = 0.5f;
	public static float lightDark = 0;
	public static float targetLight;
	public static float lightDefault;

	void Awake()
	{
		if (mainDirectionalLight)
			lightDefault = mainDirectionalLight.intensity;
		targetLight = lightDefault;
	}

	void Update()
	{
		if (curZone == gameObject && mainDirectionalLight && mainDirectionalLight.intensity != targetLight)
		{
			// MoveTowards changes the intensity by at most fadeSpeed per second, so going from 0.5
			// to 0 at 0.06 takes about 8.3 seconds.
			mainDirectionalLight.intensity = Mathf.MoveTowards(mainDirectionalLight.intensity, targetLight, fadeSpeed * Time.deltaTime);
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.tag == "PlayerAudio")
		{
			if (curZone == null || (curZone && curZone != gameObject))
			{
				curZone = gameObject;

				if (thisZone == CaveAmbience.Corrupt)
				{
					targetLight = lightDark;
					return;
				}
				targetLight = lightDefault;
			}
		}
	}
}
