using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;



[System.Serializable]
public class Floor : MonoBehaviour
{
    [SerializeField]
    Building building;

    public List<Construct> constructs = new List<Construct>();
    public List<Decoration> decorations = new List<Decoration>();

    [SerializeField]
    int floorNum;
    public int FloorNum 
    { 
        get
        {
            return this.floorNum; 
        }
    }
    public static float fadeDuration = 2f;

    /// <summary> 
    /// The fade level that the floor SHOULD be at, and is in the process of doing
    /// </summary>
    [SerializeField][Range(0f, 1f)] float _targetFade; // the target that the floor should be trying to reach for fading
    public float targetFade { get { return _targetFade; } private set { _targetFade = value; } }

    void Start()
    {
        // Only npc-owned or pre-placed buildings gather their pieces from the scene at startup.
        if (building.npcOwned || building.prePlaced)
        {
            FindAllPlaceableChildren();
        }
    }

    /// <summary>
    /// Load the owned Constructs and Decorations of this floor into the Lists
    /// </summary>
    public void FindAllPlaceableChildren()
    {
        // Cleared first so repeated calls do not keep pieces that have been removed from the
        // hierarchy.
        constructs.Clear();
        decorations.Clear();

        // get all constructs and decorations
        foreach (Construct c in GetComponentsInChildren<Construct>())
        {
            // Effects are off when collecting pieces that are already in place.
            AddConstructToFloor(c, false);
        }

        foreach (Decoration d in GetComponentsInChildren<Decoration>())
        {
            AddDecorationToFloor(d, false);
        }
    }

    public void SetFade(float f)
    {
        targetFade = f;
    }

    public void SetFloorNum(int f)
    {
        floorNum = f;
    }

    public void SetBuilding(Building b)
    {
        building = b;
    }

    public void AddConstructToFloor(Construct c, bool playEffects = true)
    {
        // Each piece is added once; reparenting and setting the floor number happen only on that
        // first add.
        if (constructs.Contains(c)) { return; } // prevent copies
        constructs.Add(c);
        c.building = building;
        c.transform.SetParent(transform); // set construct as child of floor
        c.floorNum = this.floorNum; // set floor number to the construct's floor num

        // case: construct is npc placed
        if (building.npcOwned)
        {
            // make sure object is turned off by default
            c.iObj.forceOff = true;
        }
    }

    public void AddDecorationToFloor(Decoration d, bool playEffects = true)
    {
        if (decorations.Contains(d)) { return; } // prevent copies
        d.building = building;
        // PlaceDown runs before the duplicate-free add, so a decoration already in the list is not
        // placed again.
        d.PlaceDown(d.currentStyle, playEffects);
        decorations.Add(d);
        d.transform.SetParent(transform); // set decoration as child of floor
        d.floorNum = this.floorNum; // set floor number to the decoration's floor num

        // case: decoration is npc placed
        if (building.npcOwned)
        {
            // make sure object is turned off by default
            d.iObj.forceOff = true;
        }
    }

    /// <summary>
    /// Fade this floor over time at the target rate, from all fading sources
    /// </summary>
    public void FadeFloor(float target, FadeSource source, FadeSource remove = FadeSource.None)
    {
        // Moves by at most fadeDuration per second, so going from 0 to 1 takes about half a second
        // at the default of 2.
        targetFade = Mathf.MoveTowards(targetFade, target, fadeDuration * Time.deltaTime);

        // Constructs are not null-checked here, unlike decorations.
        foreach (Construct c in constructs)
        {
            c.Fade(source, remove);
        }

        foreach (Decoration d in decorations)
        {
            // Destroyed decorations can stay in the list and are skipped.
            if (d == null) { continue; }
            d.Fade(source, remove);
        }
    }

    /// <summary>
    /// Basically just gives a list of all this script's data as a string
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
        string s = string.Format("----- Floor {0} -----\n", floorNum);

        foreach (Construct c in constructs)
        {
            s += string.Format("{0} \n", c.ToString());
        }

        foreach (Decoration d in decorations)
        {
            s += string.Format("{0} \n", d.ToString());
        }

        return s;
    }

    /// <summary>
    /// Return a FloorSaveData of this floor and its containing constructs and decorations
    /// </summary>
    /// <returns></returns>
    public FloorSaveData GetFloorSavedData()
    {
        // Save data keeps the list order, constructs first and decorations after, and skips null
        // decorations.
        FloorSaveData data = new FloorSaveData(this.floorNum);
        foreach (Construct c in constructs)
        {
            PlacedObjectSaveData saveData = new PlacedObjectSaveData(c);
            data.savedConstructs.Add(saveData);
        }

        foreach (Decoration d in decorations)
        {
            if (!d) { Debug.Log("Deco object is null in list, skipping."); continue; } // if null skip
            PlacedObjectSaveData saveData = new PlacedObjectSaveData(d);
            data.savedDecorations.Add(saveData);
        }

        return data;
    }
}
