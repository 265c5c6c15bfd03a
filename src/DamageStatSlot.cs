/*
 * Holds a TextMeshPro hover text reference for a damage stat slot in the UI.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DamageStatSlot : MonoBehaviour
{
    public TextMeshProUGUI hoverText;

    public void SetText()
    {

    }
}
