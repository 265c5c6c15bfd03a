/*
 * Warp point that sends the player to the island scene's altar. Warp runs once per instance: it
 * makes the player invulnerable, plays particles and sound, sets the destination portal and loads
 * the scene with level info only. OpenUI and CloseUI show and hide the UI group.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Stem;

public class Portkey : MonoBehaviour
{
    public GlyphType glyph;
    public InteractableObject interactableObject;
    bool warped;
    public ParticleSystem warpParticles;

    public GameObject uiGroup;

    public Button lightButton;

    public Button addButton;

    public Cost warpCost;

    public TextMeshProUGUI amountText;

    public Image amountIcon;

    [SoundID]
    public ID increase;
    [SoundID]
    public ID stop;

    [SoundID]
    public ID warp;
    
    
    public void Warp()
    {
        if(warped)
        {
            return;
        }

        warped = true;
        PlayerInfo.invulnerable = true;
        warpParticles.Play();

        SoundManager.Play(warp);

        LevelPortal.DestinationPortal = "Altar";
        GameManager.Instance.LoadScene("IslandScene", SaveLoadMask.LEVEL_INFO);
    }

    public void OpenUI()
    {
        uiGroup.SetActive(true);
    }

    public void CloseUI()
    {
        uiGroup.SetActive(false);
    }
}
