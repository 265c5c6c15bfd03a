/*
 * Mouse-driven control scheme asset: AdjustMovement builds a flat move direction from the world
 * point under the cursor relative to the point under screen centre, and sets the lock-on target
 * from what the cursor is over. UI on the stopMovement layers under the pointer blocks movement
 * and manual interaction through the static clickedOnUI flag, which stays set until Move is
 * released.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "Mouse Target Scheme")]
public class MouseBasedScheme : ControlScheme
{
    public float minMove = 0.5f;
    public float fullMove = 2f;
    public bool overMoveThreshold = false;
    public AnimationCurve moveStrength;

    [Header("Mouse Ray")]
    public int range = 50;
    public LayerMask interactableMask;
    public LayerMask stopMovement = StringDefinitions.UI_LAYER;
    public static bool clickedOnUI;

    public override void AdjustMovement(ref Vector3 mDir, ref Vector3 lDir, List<ButtonInput> bI, List<AxisInput> aI)
    {
        Ray mousePointA = Camera.main.ScreenPointToRay(Input.mousePosition);
        // Clears the UI latch only after Move is let go, so a press that began on UI keeps
        // blocking movement until the button comes up.
        if(!FindButtonInput("Move", bI).hold && clickedOnUI)
            clickedOnUI = false;

        if (CursorIsBlocked(stopMovement) || clickedOnUI)
        {
            mDir = Vector3.zero;
            return;
        }

        RaycastHit hit;
        RaycastHit playerHit;
        Vector3 middleScreen = new Vector3(Screen.width / 2, Screen.height / 2, 0f);

        Ray middleRay = Camera.main.ScreenPointToRay(middleScreen);

        Physics.Raycast(middleRay, out playerHit, range, interactableMask);

        // If the cursor ray misses, mDir keeps the value the caller passed in.
        if (Physics.Raycast(mousePointA, out hit, range, interactableMask))
        {
            mDir = hit.point - playerHit.point; //So the player charges towards the direction their mouse is facing
            // Flattened to the ground plane: cursor hit (4,1,3) minus centre hit (1,0,1) gives
            // (3,0,2).
            mDir.y = 0;
        }

        // Lock-on follows whatever on objectLockOnMask is under the cursor and is cleared whenever
        // nothing is.
        if (Physics.Raycast(mousePointA, out RaycastHit objectInfo, range, (int)objectLockOnMask))
        {
            lockOnTarget = objectInfo.transform;
        }
        else
        {
            lockOnTarget = null;
        }

        FindButtonInput("Move", bI);
        float raw = mDir.magnitude;
        // Rounded to three decimals before the minMove test: with minMove 0.5, a length of 0.5004
        // rounds to 0.5 and fails, while 0.5006 rounds to 0.501 and passes.
        double magnitude = System.Math.Round(raw, 3);
        overMoveThreshold = magnitude > minMove ? true : false;
        lDir = overMoveThreshold ? mDir : Vector3.zero;


    }

    /// <summary>
    /// Checks every UI object under the pointer, not just the topmost, and returns true on the
    /// first whose layer bit is in obstructions, latching clickedOnUI as it does.
    /// </summary>
    public static bool CursorIsBlocked(LayerMask obstructions)
    {
        if (EventSystem.current.IsPointerOverGameObject())
        {
            var targets = GetHitObjects();

            {
                foreach (var GO in targets)
                {
                    if ((1 << GO.layer & obstructions) != 0)
                    {
                        clickedOnUI = true;
                        return true;
                    }
                }
            }
        }

        return false;
    }

    public override float GetMoveStrength(ref Vector3 mDir, List<ButtonInput> bI, List<AxisInput> aI)
    {
        return 1f;
    }

    bool IsOnGameobject()
    {
        return EventSystem.current.IsPointerOverGameObject();
    }

    /// <summary>
    /// Runs an EventSystem raycast at the mouse position and returns each hit GameObject in the
    /// order RaycastAll reports them.
    /// </summary>
    static GameObject[] GetHitObjects()
    {
        PointerEventData pointer = new PointerEventData(EventSystem.current);
        pointer.position = Input.mousePosition;

        List<RaycastResult> hits = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointer, hits);

        var hitObjects = new List<GameObject>();
        foreach (var hit in hits)
        {
            hitObjects.Add(hit.gameObject);
        }

        return hitObjects.ToArray();
    }

    void CheckForLockOnTarget(Collider mHit)
    {
        // Layer 8 gives 1 << 8 = 256, which matches only if the mask has that bit set.
        bool b = ((1 << mHit.gameObject.layer) & objectLockOnMask) != 0;
        lockOnTarget = b ? mHit.transform : null;
    }

    public override void InteractingManually(List<ButtonInput> bI, LayerMask blockers, LayerMask interactions)
    {
        if (CursorIsBlocked(stopMovement) || clickedOnUI)
            return;

        Ray mousePointA = Camera.main.ScreenPointToRay(Input.mousePosition);
        ButtonInput input = FindButtonInput("Move", bI);

        if (Physics.Raycast(mousePointA, out RaycastHit hit, range, blockers))
        {
            interactions = interactions | (1 << hit.collider.gameObject.layer);
        }
    }

    /// <summary>
    /// Ends any active interaction first, then, if an interactable was set manually, clears it,
    /// hides the interaction UI and resets the cursor.
    /// </summary>
    void RemoveManualInteraction()
    {
        if (InteractionManager.currentInteraction)
            InteractionManager.currentInteraction.EndInteraction();

        if (InteractionManager.manuallySetInteractable)
        {
            InteractionManager.manuallySetInteractable = null;
            InteractionManager.HideInteractionUI();
            EventHandler.OnCursorChange(CursorTypes.Normal);
        }
            
    }
}
