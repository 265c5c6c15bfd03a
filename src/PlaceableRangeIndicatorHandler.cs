/*
 * Shows a range indicator around this object while something is being built, if the previewed
 * object's name contains one of the dictionary keys and the player is within the cutoff distance.
 * BeginBuilding spawns the indicator, and ConstructionPreviewer.MovePreviewObject then redraws it
 * as the preview moves, marking it valid within IrrigationManager.connectionRange. EndBuilding
 * destroys it and drops the move subscription. The destroying flag lets a new build start while an
 * old indicator is still queued for destruction.
 */
using UnityEngine;
using Cinemachine;
using HighlightPlus;

[System.Serializable]
public class RangeIndicatorInfo
{
    public RangeIndicatorType type;
    public bool reciever;
    public Vector3 startOffset;
    public Vector3 endOffset;
}

[System.Serializable]
public class RangeObjectDictionary : UnitySerializedDictionary<string, RangeIndicatorInfo>
{
}

public class RangeIndicatorHandler : MonoBehaviour
{
    public RangeObjectDictionary rangedObjects = new RangeObjectDictionary();
    public PlaceableRangeIndicator rangeIndicatorPrefab;
    public PlaceableRangeIndicator rangeIndicatorInstance;
    public bool destroying;
    public string currentKey;

    private void OnEnable()
    {
        Subscribe();
        // Move updates resume only when an indicator is alive and not being torn down.
        if (rangeIndicatorInstance && !destroying)
        {
            ConstructionPreviewer.MovePreviewObject += OnMoveRange;
        }
    }

    private void OnDisable()
    {
        Unsubscribe();
        ConstructionPreviewer.MovePreviewObject -= OnMoveRange;
    }

    private void Subscribe()
    {
        EventHandler.BeginBuilding += OnBuildingBegin;
        EventHandler.EndBuilding += OnEndRange;
    }

    private void Unsubscribe()
    {
        EventHandler.BeginBuilding -= OnBuildingBegin;
        EventHandler.EndBuilding -= OnEndRange;
    }

    // EventHandler.BeginBuilding
    private void OnBuildingBegin()
    {
        // Destroy takes effect at end of frame, so the old instance still tests true until then;
        // destroying lets a fresh build spawn in that window.
        if (rangeIndicatorInstance && !destroying)
        {
            return;
        }
        
        if (!ShowRangeForObject(ConstructionPreviewer.previewTarget.gameObject))
        {
            return;
        }

        destroying = false;
        SpawnRangeIndicator(ConstructionPreviewer.previewTarget.gameObject);
    }

    private bool ShowRangeForObject(GameObject go)
    {
        //Iterate through all dictionary keys and determine if our passed gameObject is one of them
        foreach(string s in rangedObjects.Keys)
        {
            // This is a substring match, so a key "Tower" matches an object named
            // "WaterTower(Clone)".
            if(go.name.Contains(s))
            {
                return true;
            }
        }
        return false;
    }

    private void DetermineKeyOfObject(GameObject go)
    {
        //Iterate through all dictionary keys and determine if our passed gameObject is one of them
        foreach (string s in rangedObjects.Keys)
        {
            if (go.name.Contains(s))
            {
                // The first matching key in dictionary enumeration order wins; no match leaves
                // currentKey empty, which SpawnRangeIndicator treats as nothing to show.
                currentKey = s;
                return;
            }
        }
        currentKey = "";
    }

    // EventHandler.BeginBuilding
    public void SpawnRangeIndicator(GameObject go)
    {
        DetermineKeyOfObject(go);

        if (string.IsNullOrEmpty(currentKey))
        {
            return;
        }

        float d = Vector3.Distance(
            transform.position, 
            PlayerInfo.player.transform.position);

        // Handlers farther than the cutoff from the player spawn nothing, so distant objects show
        // no indicator.
        if (d > PlaceableRangeIndicator.rangIndicatorRangeCutoff)
        {
            return;
        }

        ConstructionPreviewer.MovePreviewObject += OnMoveRange;
        rangeIndicatorInstance = Instantiate(rangeIndicatorPrefab, transform.position, rangeIndicatorPrefab.transform.rotation);
        rangeIndicatorInstance.StartRangePreview(rangedObjects[currentKey].type);
    }

    // ConstructionPreviewer.MovePreviewObject
    public void OnMoveRange(Vector3 pos)
    {
        float distance = Vector3.Distance(transform.position, pos);
        // Relies on currentKey from the last spawn and passes that key's RangeIndicatorInfo along
        // with the position.
        rangeIndicatorInstance.DrawValidStatus(
            distance <= IrrigationManager.connectionRange,
            pos,
            rangedObjects[currentKey]);
    }

    // EventHandler.EndBuilding
    public void OnEndRange()
    {
        if(rangeIndicatorInstance)
        {
            destroying = true;
            Destroy(rangeIndicatorInstance.gameObject);
        }

        ConstructionPreviewer.MovePreviewObject -= OnMoveRange;
    }
}
