/*
 * Drives one option of the radial planting menu. On hover it checks the plant zone and the
 * player's stock, updates the menu's title, spawns a preview of the crop at the interaction
 * target, and plays the hover animation and sound when planting is possible. Leaving the button or
 * disabling it destroys the preview. Plant spends one resource and raises the plant event,
 * PlantAll raises the plant-all event, and both store this choice on the menu's plant-last button,
 * whose PlantLast repeats it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Stem;

public class PlantButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    //Reference to Radial Menu
    public RadialPlantingMenu radialMenu;
    //Scriptable Object Resource Reference /required to have this plant(scriptable_Resource) to plant/
    public Scriptable_Resource plant;
    //Prefab to plant
    public Plant prefab;

    [HeaderAttribute("Preview Object")]
    public Plant previewObject;
    public MeshRenderer[] previewRends;
    public int showPreviewAtStage = 0;
    public Material valid;
    public Material invalid;

    [SoundID]
    public ID hoverSound = ID.None;
    [SoundID]
    public ID plantSound = ID.None;
    [SoundID]
    public ID harvestSound = ID.None;

    private bool buttonActive = false;
    private bool canPlant = false;
    private bool mouseOver = false;

    [HideInInspector]
    public bool plantAll = false;

    //Animations to trigger on hover
    [HeaderAttribute("Components")]
    public Animator anim;
    public GameObject canPlantHover;
    //Overlay for when you can't afford to plant an item
    public GameObject noPlantOverlay;

    public Image icon;
    public Image backing;

    private void OnEnable()
    {
        UpdateButtonUI();
    }

    private void OnDisable()
    {
        RemovePreviewObject();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        mouseOver = true;
        // CanPlant runs before CheckIfLocked because ShowPreviewObject reads canPlant.
        canPlant = CanPlant();
        radialMenu.UpdateUI(plant, canPlant);
        // The hover state is reset here, and CheckIfLocked turns it back on only when planting is
        // possible.
        anim.SetBool("hover", false);
        canPlantHover.SetActive(false);
        CheckIfLocked();
    }

    /// <summary>
    /// Repeats the zone and stock checks from CanPlant, but also drives the hover visuals and
    /// sound; it does nothing when no plant resource is set.
    /// </summary>
    void CheckIfLocked()
    {
        if (!plant)
        {
            return;
        }

        // canPlant was worked out for this hover before the preview is shown.
        ShowPreviewObject();

        if (prefab && PlantZone.zoneUnderInspection.zoneType != prefab.zoneType)
        {
            canPlant = false;
            return;
        }

        if (Player_ResourceManager.Instance.GetResourceAmount(plant) > 0)
        {
            canPlant = true;
            anim.SetBool("hover", true);
            canPlantHover.SetActive(true);
            SoundManager.Play(hoverSound);
        }
        else
        {
            canPlant = false;
        }
    }

    void ShowPreviewObject()
    {
        // Allows only one preview at a time, and none without a prefab or while planting is not
        // possible.
        if (previewObject || !prefab || !canPlant)
        {
            return;
        }

        var target = radialMenu.interactionTarget.transform;
        
        // The preview is spawned at the interaction target's position and rotation, and its
        // renderers are cached for ShowValidity.
        previewObject = Instantiate(prefab, target.position, target.rotation);
        previewRends = previewObject.GetComponentsInChildren<MeshRenderer>();
    }

    void RemovePreviewObject()
    {
        if (!previewObject)
        {
            return;
        }
        
        // Destroy is deferred to the end of the frame, so the field is nulled now to let
        // ShowPreviewObject create a new preview in the same frame.
        Destroy(previewObject.gameObject);
        previewObject = null;
    }

    void ShowValidity()
    {
        foreach(var rend in previewRends)
        {
            // Setting sharedMaterial changes the renderer's material slot without creating a
            // per-renderer material instance.
            rend.sharedMaterial = canPlant ? valid : invalid;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        mouseOver = false;
        anim.SetBool("hover", false);
        canPlantHover.SetActive(false);
        RemovePreviewObject();
    }

    //Set backed color based on resource color
    //Set Icon to Resource Icon
    public void UpdateButtonUI()
    {
        anim.SetBool("hover", false);
        canPlantHover.SetActive(false);

        // Colour and icon come from plant, which must be set when this runs.
        if (backing)
        {
            backing.color = UIColorLibrary.resourceColor[plant.color];
        }
        if (icon)
        {
            icon.sprite = plant.icon;
        }

        if (Player_ResourceManager.Instance != null)
        {
            // Called for its overlay side effect; the result is discarded.
            CanPlant();
        }
    }

    //Check that the player has > 0 of this item
    bool CanPlant()
    {
        if (prefab && PlantZone.zoneUnderInspection.zoneType != prefab.zoneType)
        {
            if (noPlantOverlay)
            {
                noPlantOverlay.SetActive(true);
            }

            return false;
        }
        if (Player_ResourceManager.Instance.GetResourceAmount(plant) > 0)
        {
            if (noPlantOverlay)
            {
                noPlantOverlay.SetActive(false);
            }
            return true;
        }

        if (noPlantOverlay)
        {
            noPlantOverlay.SetActive(true);
        }
        return false;
    }

    public void PlantLast()
    {
        if (plantAll)
        {
            PlantAll();
            return;
        }
        Plant();
    }

    //Triggered when the radial menu is active and the player releases the button
    public void Plant()
    {
        // The preview is removed first so it does not remain even when the check fails.
        RemovePreviewObject();

        //Check that the player can interact with the menu
        if (!CanPlant())
        {
            return;
        }

        SoundManager.Play(plantSound);
        EventHandler.OnPlantCrop(radialMenu.interactionTarget.transform, prefab, true);
        // Spends exactly one resource, then records this choice on the plant-last button with
        // plantAll off.
        Player_ResourceManager.Instance.RemoveResource(plant, 1);
        radialMenu.UpdatePlantLastUI(plant, prefab, false);
        EventHandler.OnAddStat(plant.itemName.ToString(), 1, StatsManager._instance.CropPrefix);
        EventHandler.OnAddStat("Total Crops Planted", 1);
    }

    public void PlantAll()
    {
        RemovePreviewObject();

        //Check that the player can interact with the menu
        if (!CanPlant())
        {
            return;
        }

        SoundManager.Play(plantSound);
        // No resource is removed here; the plant resource is passed along with the event instead.
        EventHandler.OnPlantAllCrop(radialMenu.interactionTarget.transform, prefab, plant, true);
        radialMenu.UpdatePlantLastUI(plant, prefab, true);
    }

    public void Harvest()
    {
        SoundManager.Play(harvestSound);
        // Unlike planting, harvesting runs no check before raising its event.
        EventHandler.OnHarvest(radialMenu.interactionTarget.transform);
    }
}
