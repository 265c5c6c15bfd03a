/*
 * Ground piece with a height that can be stepped and is clamped during free placement. A preview
 * faces it 0 or 180 degrees at random. Each foundation subscribes to a static cleanup event.
 * OnFoundationCleanup raises that event to gather player-placed foundations, each adding itself
 * once. It then merges the buildings of any pair that sit side by side at the same height.
 */
using System.Collections.Generic;
using UnityEngine;

public class Foundation : Construct {
    [Header("Hight Adjust Settings")]
    public float startHeight = 0.7f;
    public float hightStep = 0.25f;

    public float minHeight = 0.25f;
    public float maxHeight = 2f;

    /// <summary>
    /// The stored value is unclamped; reads through currentHeight clamp it between minHeight and
    /// maxHeight.
    /// </summary>
    [SerializeField] private float _currentHeight;

    private float currentHeight {
        get {
            return Mathf.Clamp(_currentHeight, minHeight, maxHeight);
        }
        set {
            _currentHeight = value;
        }
    }

    public Vector3 pos;
    public List<Construct> drawList = new List<Construct>();

    public delegate void FoundationCleanUpHandler(ref List<Foundation> cleanupList);
    public static event FoundationCleanUpHandler FoundationCleanup;

    public static List<Foundation> cleanupList = new List<Foundation>();
    public static bool firstDraw = false;

    public bool draw;

    public override ConstructType GetConstructType( ) {
        return ConstructType.Foundation;
    }

    public override void StartPreview( Style style, Skin skin = null ) {
        base.StartPreview(style, skin);
        // Random.Range with ints gives 0 to 98, so 49 of 99 values keep zero rotation.
        var rot = (Random.Range(0, 99) < 49) ? Vector3.zero : new Vector3(0f, 180f);
        transform.rotation = Quaternion.Euler(rot);
        currentHeight = startHeight;

    }

    public override Vector3 DeterminePositionAtPoint( Vector3 pos ) {
        var newPos = base.DeterminePositionAtPoint(pos);
        if (closestConnectionPoint == null) {
            // The height offset applies only when nothing was snapped to.
            newPos += Vector3.up * currentHeight;
        }

        return newPos;
    }

    public override Vector3 DetermineRotation( ref int rotIndex ) {
        Vector3 rot = Vector3.zero;

        if (closestConstruct && closestConnectionPoint != null) {
            rot = base.DetermineRotation(ref rotIndex);
        }
        else {
            rot = Vector3.up * rotationStep * rotIndex;
        }

        return rot;
    }

    public override bool CheckHeight( ) {
        return true;
    }

    public override void HandlePlacementAdjustments( float height = 0, float yRot = 0 ) {
        // Adds to the clamped read: with max 2 and a stored 2.25, stepping down by 0.25 stores
        // 1.75, so overshoot never builds up.
        currentHeight += height;
    }

    protected override void Awake( ) {
        base.Awake();
        pos = transform.position;
        // Subscribed on wake and removed on destroy; AddToCleanup also unsubscribes after its
        // first call.
        FoundationCleanup += AddToCleanup;
    }

    private void OnDestroy( ) {
        FoundationCleanup -= AddToCleanup;
    }

    public static void OnFoundationCleanup( ) {
        if (FoundationCleanup != null)
            FoundationCleanup(ref cleanupList);
        // The event must run first, because it is what fills cleanupList.
        CombineProblemFoundations(cleanupList);
    }

    public static void CombineProblemFoundations( List<Foundation> cleanupList ) {
        // Every ordered pair is tested, including an entry against itself, which ShouldCombine
        // rejects because the buildings match; null entries are skipped.
        for (int i = 0; i < cleanupList.Count; i++) {
            var current = cleanupList[i];
            for (int j = 0; j < cleanupList.Count; j++) {
                var m = cleanupList[j];

                if (current == null || m == null)
                    continue;

                if (current.ShouldCombine(m)) {
                    Building.CombineBuildings(current.building, m.building);
                }
            }
        }
    }

    public void TestCombine( Construct c ) {
        if (ShouldCombine(c)) {
            building.CombineBuilding(c.building);
        }
    }

    public bool ShouldCombine( Construct c ) {

        if (building == c.building) {
            return false;
        }

        float dist = Vector3.Distance(transform.position, c.transform.position);

        // Example: at (0,0,0) and (3,0,0) the distance is 3 and z matches, so they combine;
        // (2,0,2) is 2.83 away but shares neither x nor z; (3,0,3) is 4.24 away and is rejected
        // here.
        if (dist > 3.001f) {
            return false;
        }

        var hDist = Mathf.Abs(transform.position.y - c.transform.position.y);
        bool heightIsSame = hDist < 0.001f;

        if (heightIsSame) {
            bool sameX = Mathf.Abs((transform.position.x - c.transform.position.x)) < 0.001f;
            bool sameZ = Mathf.Abs((transform.position.z - c.transform.position.z)) < 0.001f;

            return sameX || sameZ;
        }

        return false;
    }

    /// <summary>
    /// Adds the foundation to the cleanup event, called from the event
    /// </summary>
    /// <param name="cleanupList"></param>
    void AddToCleanup( ref List<Foundation> cleanupList ) {
        // Foundations of pre-placed or NPC-owned buildings are never gathered.
        if (!building.prePlaced && !building.npcOwned)
            cleanupList.Add(this);
        FoundationCleanup -= AddToCleanup;
    }

    /// <summary>
    /// Returns true when there are no other foundations, but there are other elements in the building. This is used to determine if the loop should continue to the next checkable element
    /// </summary>
    /// <returns></returns>
    bool IsLastNeededFoundation( ) {
        if (IsLastFoundation()) {
            for (int i = 0; i < building.floorManagers.Length; i++) {
                // On index 0 more than one construct is needed to count; higher floors count any
                // construct.
                bool hasConstruct = (i > 0) ? building.floorManagers[i].constructs.Count > 0 : building.floorManagers[i].constructs.Count > 1;
                bool hasDecoration = building.floorManagers[i].decorations.Count > 0;
                if (hasConstruct || hasDecoration)
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Counts the number of foundations on the current floor. Returns true when that count is 1 (including itself)
    /// </summary>
    /// <returns></returns>
    bool IsLastFoundation( ) {
        foreach (var c in floor.constructs) {
            // Farms count as foundations here too.
            if ((c.constructType & (ConstructType.Foundation | ConstructType.Farm)) != ConstructType.None && c != this)
                return false;
        }

        return true;
    }
}
