using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Allows the player to pass into another level by using a portal.
/// </summary>
[AddComponentMenu("")]
[RequireComponent(typeof(BoxCollider))]
[DisallowMultipleComponent]
[ExecuteInEditMode]
public class LevelPortal : MonoBehaviour
{
	/// <summary>
	/// Static so the value survives the scene change; the portal in the next level reads it in
	/// LevelLoaded.
	/// </summary>
	public static string DestinationLevel;
	public static string DestinationPortal;

	/// <summary> Which level do we go to? </summary>
	public string destinationLevel;

	/// <summary> Which portal do we go to? </summary>
	public string destinationPortal;

	/// <summary> Portal ID. </summary>
	public string portalID;

	public Transform exitPoint;

	[SerializeField] Collider triggerVolume;

	public LevelPortalDB levelPortalDB;

	void Awake()
	{
		triggerVolume.isTrigger = true;
		UnityEngine.SceneManagement.SceneManager.sceneLoaded += LevelLoaded;
	}

	void OnDisable()
	{
		UnityEngine.SceneManagement.SceneManager.sceneLoaded -= LevelLoaded;
	}

	void LevelLoaded(Scene s, LoadSceneMode model)
	{
		// Moves the player only when this portal is the target and the load is not restoring the
		// player position from a save.
		if (LevelPortal.DestinationPortal == this.portalID && (SaveManager.loadMask & SaveLoadMask.PlayerPos) == 0)
		{
			// Offset taken before the move so the camera can snap by the same jump instead of
			// panning across it.
			Vector3 oldOffset = this.exitPoint.position - Singleton<Player>.Instance.transform.position;
			PlayerInfo.motor.SetPositionAndRotation(this.exitPoint.position, this.exitPoint.rotation, true);
			ScreenEffects.SnapToTarget(Singleton<Player>.Instance.transform, oldOffset);
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player")
		{
			// Disabled so repeated trigger events during loading do not start a second load.
			triggerVolume.enabled = false;
			LevelPortal.DestinationPortal = this.destinationPortal;
            Singleton<GameManager>.Instance.LoadScene(this.destinationLevel, SaveLoadMask.LEVEL_INFO);
		}
	}

    
}
