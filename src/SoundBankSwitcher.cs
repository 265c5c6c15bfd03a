/*
 * Makes the first listed Stem sound bank the primary bank on start and mirrors the bank names into
 * an optional dropdown. SetBank then swaps the primary bank by index.
 */
using UnityEngine;
using Stem;
using UnityEngine.UI;

public class SoundBankSwitcher : MonoBehaviour {
    public SoundBank[] skins;
    public Dropdown dropdown;

    private void Start() {
        if (skins.Length != 0) {
            SoundManager.PrimaryBank = skins[0];
        }

        if (dropdown != null) {
            if (skins.Length > 0) {
                dropdown.options.Clear();

                for (int i = 0; i < skins.Length; i++) {
                    Dropdown.OptionData optionData = new Dropdown.OptionData();
                    optionData.text = skins[i].name;
                    dropdown.options.Add(optionData);
                }

                dropdown.captionText.text = skins[0].name;
                dropdown.value = 0;
            }
        }
    }

    public void SetBank(int index) {
        if (dropdown == null) {
            return;
        }

        if (skins == null) {
            return;
        }

        // The index is used directly as a position in skins, so it lines up with the dropdown only
        // while the options stay in the array order that Start builds.
        SoundManager.PrimaryBank = skins[index];
    }
}
