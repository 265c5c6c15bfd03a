using UnityEngine;

public class DontDestoryLoadScript : MonoBehaviour {

    void Awake() {
		// GameObject.Find returns the first active object with this name. If that object is a
		// different one, this copy is destroyed, so only one copy survives scene loads.
		// A copy of the same name already kept from an earlier load also counts.
		if ((GameObject.Find(gameObject.name) && GameObject.Find(gameObject.name) != this.gameObject) || HasPersistedCopy()) {
			Destroy (this.gameObject);
			return;
		} else
			DontDestroyOnLoad(gameObject);
    }

    private bool HasPersistedCopy()
    {
		foreach (DontDestoryLoadScript other in FindObjectsOfType<DontDestoryLoadScript>())
		{
			if (other != this && other.gameObject.name == gameObject.name && other.gameObject.scene != gameObject.scene)
				return true;
		}
		return false;
    }
}
