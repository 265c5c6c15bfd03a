/*
 * Writes the save system's version, wrapped in a configurable prefix and suffix, into this
 * object's text each time it is enabled.
 */
using UnityEngine;

public class VersionNumberDisplay : MonoBehaviour
{
    public string before = "beta";
    public string after = "";
    
    public string displayText => $"{before}{SaveManager.version}{after}";

    void OnEnable()
    {
        GetComponent<TMPro.TextMeshProUGUI>().text = displayText;
    }
}
