/*
 * Manages one plantable spot: while empty it offers the Plant menu through its own collider and
 * highlight, and once planted it hosts a single Plant child and offers the Harvest menu. It
 * listens to the broadcast plant, plant-all and harvest events only while visible, and each
 * handler ignores calls whose transform is not this zone. Harvesting destroys the plant and
 * returns the zone to its empty state through ResetZone.
 */
using UnityEngine;
using HighlightPlus;
using Stem;

[System.Serializable]
public class PlantZone : MonoBehaviour
{
    public static PlantZone zoneUnderInspection;
    public PlantZoneType zoneType;
    public Plant plant;
    public InteractableObject interactObj;
    public int randomYRotation = 360;
    public HighlightEffect plotHighlight;
    public Collider emptyZoneCollider;
    [HideInInspector] public FarmPlot farmPlot;

    private void Awake()
    {
        // interactObj has to be found before ResetZone, which writes to it.
        GetAllComponents();
        ResetZone();
    }

    private void OnBecameVisible()
    {
        HandleSubscriptions();
    }

    private void OnBecameInvisible()
    {
        HandleUnsubscriptions();
    }

    private void GetAllComponents()
    {
        if (!interactObj)
        {
            interactObj = GetComponent<InteractableObject>();
        }
    }

    private void HandleSubscriptions()
    {
        EventHandler.PlantCrop += PlantCrop;
        EventHandler.PlantAllCrop += PlantAllCrop;
        EventHandler.HarvestCrop += HarvestCrop;
    }

    private void HandleUnsubscriptions()
    {
        EventHandler.PlantCrop -= PlantCrop;
        EventHandler.PlantAllCrop -= PlantAllCrop;
        EventHandler.HarvestCrop -= HarvestCrop;
    }

    //Subscribed to The Contextual Menu
    public void PlantCrop(Transform t, Plant p, bool playEffects = true)
    {
        if (t != transform)
        {
            return;
        }

        // Prevents Symmetrical ness of farm crops when planted down
        Vector3 randomRotation = transform.eulerAngles;
        // Integer Random.Range excludes its maximum, so 360 adds between 0 and 359 degrees.
        randomRotation.y += Random.Range(0, randomYRotation);

        plant = Instantiate(p, transform.position, Quaternion.Euler(randomRotation));
        // Parented so the plant moves and is destroyed together with the zone.
        plant.transform.SetParent(transform);

        // Hide the empty plot's highlight
        if (plotHighlight)
        {
            plotHighlight.highlighted = false;
            plotHighlight.enabled = false;
        }

        // Refresh the InteractableObject 
        interactObj.Highlight(false);
        interactObj.highlightOverride = plant.highLight;
        interactObj.requestedMenu = RadialMenuType.Harvest;
        // Set before PlantDown, whose stage setup writes the current stage's collider into
        // interactObj.interactionColliders[0] through pZone.
        plant.pZone = this;

        // Disable the planting zone's collider
        emptyZoneCollider.enabled = false;

        plant.PlantDown(farmPlot, 0, playEffects);
    }

    //Subscribed to The Contextual Menu
    public void PlantAllCrop(Transform t, Plant p, Scriptable_Resource r, bool playEffects = true)
    {
        if (t == transform)
        {
            // Planting everything is handed to the farm plot; this zone only checks that it was
            // the target.
            farmPlot.PlantAll(p, r, playEffects);
        }
    }

    //Subscribed to The Contextual Menu
    public void HarvestCrop(Transform t)
    {
        if (t != transform || !plant)
        {
            return;
        }

        // Our plant should drop resources
        plant.Harvest();

        // Destroy the plant (visual & physical)
        Destroy(plant.gameObject);
        // Cleared at once because Destroy only takes effect at end of frame.
        plant = null;

        // Plot of land should become interactable again
        ResetZone();
    }

    private void ResetZone()
    {
        interactObj.requestedMenu = RadialMenuType.Plant;

        if (plotHighlight)
        {
            plotHighlight.enabled = true;
        }

        interactObj.highlightOverride = plotHighlight;
        emptyZoneCollider.enabled = true;
        // Restores the empty-plot collider as the interaction collider, replacing the one a growth
        // stage put there.
        interactObj.interactionColliders[0] = emptyZoneCollider;
    }

    public void InspectPlantZone()
    {
        zoneUnderInspection = this;

        if (plant)
        {
            Plant.plantUnderInspection = plant;
        }
        else
        {
            // Clears any earlier inspected plant so an empty zone shows no stale plant data.
            Plant.plantUnderInspection = null;
        }
    }
}
