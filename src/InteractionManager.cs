using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static hub for choosing, highlighting and starting interactions. Its static constructor creates
/// the indicator and menu holder and subscribes to events, so it runs on first touch of any member;
/// Init exists only to force that.
/// </summary>
public static class InteractionManager
{
    // Used when an object is within range for auto detection /////
    public static InteractableObject currentInteraction;
    public static InteractableObject lastInteraction;

    // Used when a collider manually overides the auto collider //////
    public static InteractableObject manuallySetInteractable;

    // UI indicator used when something can be interacted with /////
    public static GameObject indicator;
    public static GameObject radialMenuHolder;

    // used to hold a interactable that will be used for an autoworld position ////
    public static InteractableObject autoWalkTarget;

    // use algonrithm to detect best result from aggregate ////
    private static InteractableObject bestResult;

    // All possible auto interactions to choose the best aggregate result from ///
    public static HashSet<InteractableObject> possibleAutoInteractions;

    // Determines which InteractableObject will be the target for the next interaction ////
    public static InteractableObject nextInteraction
    {
        get
        {
            // A manual target from collider checks always outranks the best automatic one.
            return (manuallySetInteractable ? manuallySetInteractable : automaticallySetInteractable);
        }
    }

    public static InteractableObject automaticallySetInteractable
    {
        get
        {
            // Recomputed on every read, so each use of nextInteraction walks the whole set again.
            // Ties keep whichever the set enumerates first, and an empty set gives null.
            bestResult = null;
            foreach (InteractableObject t in possibleAutoInteractions)
            {
                // Scores are the candidate's last stored distance plus angle scores, each 0..1, so
                // the total is 0..2. Example: distance score 0.5 plus angle score 0.8 gives 1.3.
                if (bestResult == null || t.totalAggregate > bestResult.totalAggregate)
                {
                    bestResult = t;
                }
            }
            return bestResult;
        }
    }

    static InteractionManager()
    {
        possibleAutoInteractions = new HashSet<InteractableObject>();
        // Handlers are attached once for the app's lifetime and never removed.
        EventHandler.AutoInteractionCheck += AutomaticEndInteraction;
        EventHandler.HighLight += HightLightInteraction;
        CreateIndicator();
        CreateMenuHolder();
    }

    public static void Init()
    {

    }

    private static void CreateIndicator()
    {
        // Kept across scene loads and hidden until something is hovered.
        indicator = MonoBehaviour.Instantiate((Resources.Load("UI_Prefabs/InteractionIndicator")) as GameObject, new Vector3(0,0,0), Quaternion.identity);
        GameObject.DontDestroyOnLoad(indicator);
        indicator.gameObject.SetActive(false);
    }

    private static void CreateMenuHolder()
    {
        radialMenuHolder = MonoBehaviour.Instantiate((Resources.Load("UI_Prefabs/RadialMenuHolder")) as GameObject, new Vector3(0, 0, 0), Quaternion.identity);
        GameObject.DontDestroyOnLoad(radialMenuHolder);
    }

    public static void HightLightInteraction()
    {
        // Only default to the auto interactable when the player is not building.  If the player is going to build then 
        // we want to ignore the highlight
        if(PlayerInfo.player.currentState.state == States.Edit && currentInteraction)
        {
            return;
        }

        // Lost interactions and began interactions are on diffrent intitures  ///
        // this ensures that the last interaction has 'finished' the begin interaction went through ///
        if (nextInteraction != lastInteraction)
        {
            // begin the interaction because we are no longer in the last interacttions area /////
            if (nextInteraction)
            {
                nextInteraction.Highlight(true);
                indicator.transform.position = nextInteraction.transform.position;
            }

            // we will need last iteration if we went out of the last interaction and into this one /////
            if (lastInteraction)
            {
                // end the last interaction - we went out of bounds without interacting with it /////////
                if (lastInteraction != nextInteraction)
                {
                    lastInteraction.Highlight(false);
                    // The cursor resets only when nothing is active or coming next; otherwise the
                    // new target's Highlight has already set it.
                    if (!currentInteraction && !nextInteraction)
                    {
                        EventHandler.OnCursorChange(CursorTypes.Normal);
                    }
                }
            }
        }
        // Evaluated even when the target did not change, so toggling useHoverParticle takes effect
        // on the next highlight pass.
        indicator.gameObject.SetActive(nextInteraction && nextInteraction.useHoverParticle);

        // Recorded after the highlight swap so the next call can tell a change from a repeat.
        lastInteraction = nextInteraction;
    }

    public static void HideInteractionUI()
    {
        indicator.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns false when nothing is active or pending, or when either is a ChangeCursor
    /// interaction, so cursor-only hovers don't claim input.
    /// </summary>
    public static bool InteractionIsPrority()
    {
        // player is not interacting with any objects /////
        if (!currentInteraction && !nextInteraction)
        {
            return false;
        }

        // the current interaction is the cursor chaning interaction - when the player is looking around with camera //////
        else if (currentInteraction && currentInteraction.requestedMenu == RadialMenuType.ChangeCursor)
        {
            return false;
        }

        // the upcoming inteaciton is cursor changing //////
        else if (nextInteraction && nextInteraction.requestedMenu == RadialMenuType.ChangeCursor)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Runs on every auto check and closes the open interaction once the player walks out of its
    /// range.
    /// </summary>
    private static void AutomaticEndInteraction(Transform t)
    {
        // nothing to do with the auto interaction disengages //////
        if (!currentInteraction)
        {
            return;
        }

        // we are no longer withing the interactables distance and must stop interacting ////
        if (!currentInteraction.WithinDistance(t))
        {
            currentInteraction.EndInteraction();
        }
    }

    public static void HandleInteractionRequest()
    {
        // We are currently handling this situation elsewhere (BuildingUI's Change Area and ResourcesUI Recyle Only)
        if (Cursor_Manager.interactingWithUI)
        {
            return;
        }

        // End the current interaction if we are not idle and not 
        // We delay starting the next if our current is the same as our next because once we enter 'idle' 
        // that means we are no longer in an interaction area and we must clear out our interaction /////
        bool delayStart = PlayerInfo.player.currentState.state != States.Edit || (PlayerInfo.player.currentState.state == States.Edit && !currentInteraction);

        // Ends the current interaction only when it differs from the next one, so re-requesting
        // the same target keeps it open.
        EndInteraction();

        // Begin the next interaction if this is supposed to be our current and our current and next are not the same /////
        if (delayStart)
        {
            StartInteraction();
        }
    }

    public static void StartInteraction()
    {
        if (nextInteraction == null)
        {
            return;
        }

        if (currentInteraction == nextInteraction)
        {
            return;
        }

        // Distance is measured from the Player singleton; the check also refreshes the target's
        // distance score.
        if (!nextInteraction.WithinDistance(Singleton<Player>.Instance.transform))
        {
            InventoryUI.Instance.CreateNotification("Too far!");
            return;
        }

        nextInteraction.BeginInteraction();
        EventHandler.OnBeginInteraction(nextInteraction.transform);
    }

    public static void EndInteraction()
    {
        if (currentInteraction && currentInteraction != nextInteraction)
        {
            currentInteraction.EndInteraction();
        }
    }

    public static void RemoveManualInteraction()
    {
        if (manuallySetInteractable)
        {
            manuallySetInteractable = null;
            HideInteractionUI();
            EventHandler.OnCursorChange(CursorTypes.Normal);
        }
    }
}
