/*
 * Proximity trigger for a QuestObj_Item: the player entering enables interaction and can auto-open
 * its panel, and leaving disables it.
 */
using UnityEngine;

public class QuestObj_Trigger : MonoBehaviour
{
    public QuestObj_Item parentItem;

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            parentItem.gameObject.tag = "NoClick";
            parentItem.canInteract = true;

            // canInteract was just set, so this opens the panel only for autoTurnOn items that do
            // not start off and whose panel is closed.
            if (parentItem.autoTurnOn == true && parentItem.canInteract == true && parentItem.startOff == false && parentItem.canvasGroup.activeSelf == false)
            {
                if (parentItem.selectSound != null)
                {
                    parentItem.audioSource.PlayOneShot(parentItem.selectSound);
                }
                parentItem.switchBool = true;
                parentItem.canvasGroup.SetActive(true);
                parentItem.canvasActive = true;
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // The tag resets for any collider leaving, while interaction ends only when the player
        // leaves.
        parentItem.gameObject.tag = "Untagged";

        if (other.tag == "Player")
        {
            parentItem.canInteract = false;  
        }
    }
}
