/*
 * Plays step sounds by surface material. On each footstep event from the player's audio
 * controller, only the trigger that the controller marks as current passes its material back.
 */
using UnityEngine;

public class Audio_Trigger : MonoBehaviour
{
    Player_AudioController audioController;
    public MaterialType material;
    private void Start()
    {
        // Without a player audio controller the trigger never subscribes, and SendSoundType is
        // never called.
        if (Player_AudioController.Instance != null) {
            audioController = Player_AudioController.Instance;
            audioController.footStep.AddListener(SendSoundType);
        }
      
    }
    private void SendSoundType() {
        if (audioController.curAudioTrigger == this){
            audioController.GetObjectStepSound(material);
        }
    }
}
