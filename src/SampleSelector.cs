/*
 * Fills the attached UI Dropdown with the configured scene names, preselects the entry matching
 * this object's scene, and loads the chosen scene when SwitchScene is called.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SampleSelector : MonoBehaviour {
    public string[] scenes;

    Dropdown cachedDropdown;

    bool initialized = false;

    private void Awake() {
        cachedDropdown = GetComponent<Dropdown>();

        if (cachedDropdown != null) {
            if ((scenes != null) && scenes.Length > 0) {
                cachedDropdown.options.Clear();

                int index = 0;

                for (int i = 0; i < scenes.Length; i++) {
                    // If no name matches, index stays 0 and the first scene is shown; if a name
                    // appears more than once, the last match wins.
                    if (scenes[i] == gameObject.scene.name) {
                        index = i;
                    }

                    Dropdown.OptionData optionData = new Dropdown.OptionData();
                    optionData.text = scenes[i];
                    cachedDropdown.options.Add(optionData);
                }

                cachedDropdown.captionText.text = scenes[index];
                cachedDropdown.value = index;
            }
        }

        initialized = true;
    }

    public void SwitchScene() {
        if (!initialized) {
            return;
        }

        int selection = cachedDropdown.value;

        // Rejects out-of-range selections. For example, when scenes is empty the dropdown keeps
        // its own options, and any value is at least 0, the array length.
        if (selection < 0 || selection >= scenes.Length) {
            return;
        }

        SceneManager.LoadScene(scenes[selection]);
    }
}
