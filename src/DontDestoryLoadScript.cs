using UnityEngine;

public class DontDestoryLoadScript : MonoBehaviour {

    void Awake() {
		// GameObject.Find returns the first active object with this name. If that object is a
		// different one, this copy is destroyed, so only one copy survives scene loads.
		if (GameObject.Find(gameObject.name) && GameObject.Find(gameObject.name) != this.gameObject) {
			Destroy (this.gameObject);
			return;
		} else
			DontDestroyOnLoad(gameObject);
    }
}
