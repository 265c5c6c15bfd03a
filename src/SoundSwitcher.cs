using Stem;
using UnityEngine;

public class SoundSwitcher : MonoBehaviour {
	public string sound2DName;
	public string sound3DName;
	private bool use3D;
	private SoundSpawner spawner; // Store a reference to the SoundSpawner for easy access

	void Awake()
	{
		spawner = GetComponent<SoundSpawner>();
		// use3D starts false, so the 2D sound name is applied on wake.
		Set3D(use3D);
	}

	public void Set3D(bool value)
	{
		use3D = value;
		if (spawner) // Make sure the SoundSpawner isn't null, i.e. we found one
		{
			spawner.soundName = use3D ? sound3DName : sound2DName;
		}
	}
}
