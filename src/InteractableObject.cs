using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The radial menus and the player. 
/// The common thread is the radial menus and a InteractableObject that triggered that event.
/// Since the player will start out with no radial menus unlocked, there will probably be a list of
/// radial menus here that don't even exist yet!
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
public class InteractableObject : MonoBehaviour
{
    /// <summary>
    /// Distance and angle limits here are separate from the fields below, and the checks in this
    /// class use only those fields.
    /// </summary>
    public FocusAggregate focus;

    public bool allowInteractionIfNPC = false;
    [SerializeField]
    bool autoInteract = true;
    [SerializeField]
    InteractionType interactionType;
    public RadialMenuType requestedMenu;
    public CursorTypes cursor = CursorTypes.Click;


    // interaction behaviours ///
    [SerializeField]
    int _interactDistance = 1;
    [SerializeField]
    int interactionAngle = 90;

    // Scores ///
    [SerializeField, Range(0f, 1f)]
    float distanceScore;

    [SerializeField, Range(0f, 1f)]
    float angleScore;

    public List<Collider> interactionColliders = new List<Collider>();

    public bool useHoverParticle = true;
    public HighlightPlus.HighlightEffect highlightOverride;

    [Stem.SoundID]
    public Stem.ID hoverSFX;

    [Stem.SoundID]
    public Stem.ID clickSFX;

    public HighlightColour highlightColour;

    /// <summary>
    /// The player state must be in this list for the object to be hovered or begun.
    /// </summary>
    public List<States> selectableStates = new List<States>() { States.Grounded, States.InMenu };
    public bool walkTo;
    public float autoWalkEndDistance = 1;
    public bool attackAfterWalk;
    public bool forceOff;

    private bool hover;

    public int layerForInteraction;

    public bool lockOnTarget;

    public CheddarHighlightType highlightType;

    public int highlightIndex;

    public CheddarHighlight cheddarHighlight;

    public UnityEvent hoverBegin;
    public UnityEvent hoverEnd;

    public UnityEvent beginEvents;
    public UnityEvent endEvents;

    public bool fadeLock;

    public void SetupHighlight()
    {
        if(cheddarHighlight)
        {
            return;
        }

        // Assigning a component to bool uses Unity's implicit existence test.
        // GetComponentInChildren also searches this object, so the child flag is true whenever the
        // parent flag is.
        bool Highlight_on_Child = GetComponentInChildren<CheddarHighlight>();
        bool HighLight_on_Parent = GetComponent<CheddarHighlight>();

        if (!Highlight_on_Child && !HighLight_on_Parent)
        {
            gameObject.AddComponent<CheddarHighlight>();
            cheddarHighlight = gameObject.GetComponent<CheddarHighlight>();
        }
        // parent only ///
        else if (HighLight_on_Parent)
        {
            cheddarHighlight = gameObject.GetComponent<CheddarHighlight>();
        }
        // child only ///
        else if (Highlight_on_Child)  
        {
            // Only reached when the highlight sits on a child and not on this object.
            cheddarHighlight = gameObject.GetComponentInChildren<CheddarHighlight>();
        }
    }


    // scorers //////
    float distance;
    /// <summary>
    /// Cached fields reused by the scorers to avoid per-call allocation; they hold the last
    /// computed values.
    /// </summary>
    Vector3 direction;
    Vector2 fwd;
    Vector2 dir;
    float angle;

    public int interactDistance
    {
        get
        {
            return _interactDistance;
        }
    }

    // combines all the focus axes into 1 score ///
    public float totalAggregate
    {
        get
        {
            return distanceScore + angleScore;
        }
    }

    public RadialMenu_Base targetMenu
    {
        get
        {
            return RadialMenu_Base.radialMenus[requestedMenu];
        }
    }

    public bool compatibleUseState
    {
        get
        {
            foreach(States state in selectableStates)
            {
                if(state == PlayerInfo.player.currentState.state)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public static bool playerStillStat;
    public static bool movingCorrectlyStat;
    public bool debugStuff;

    void Awake()
    {
        // Captured before SetInteractionLayer can move colliders onto the Interact layer.
        layerForInteraction = gameObject.layer;
    }

    void Start()
    {
        // Applies the current state once at start with from equal to to, since no StateChange
        // event has fired yet.
        SetInteractibility(PlayerInfo.playerState, PlayerInfo.playerState);
        SetupHighlight();
    }

    public void OnBecameVisible()
    {
        SetInteractibility(PlayerInfo.playerState, PlayerInfo.playerState);
        // Subscribing only while visible limits per-frame checks to on-screen objects.
        // OnBecameInvisible and OnDisable both undo it.
        HandleSubscriptions();
    }
    public void OnBecameInvisible()
    {
        HandleUnsubscription();
    }
    void OnDisable()
    {
        HandleUnsubscription();
    }

    private void OnDestroy()
    {
        if (InteractionManager.currentInteraction == this)
        {
            EndInteraction();
        }
    }

    public void ForceOff(bool b)
    {
        forceOff = b;
    }

    void HandleSubscriptions()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }

        if (autoInteract)
        {
            // Only auto-interact objects join the distance and facing scoring pool.
            EventHandler.AutoInteractionCheck += OnAutoInteractionCheck;
        }
        EventHandler.ManualInteractionCheck += OnManualInteractionCheck;
        EventHandler.StateChange += SetInteractibility;
    }

    void HandleUnsubscription()
    {
        EventHandler.AutoInteractionCheck -= OnAutoInteractionCheck;
        EventHandler.ManualInteractionCheck -= OnManualInteractionCheck;
        EventHandler.StateChange -= SetInteractibility;
        InteractionManager.possibleAutoInteractions.Remove(this);

        EnableInterationColliders(false);

        if(highlightOverride)
        {
            highlightOverride.highlighted = false;
        }
    }

    private void OnAutoInteractionCheck(Transform t)
    {
        // let the player know it can or cannot interact with this at this time /////
        if (!compatibleUseState)
        {
            Highlight(false);
            InteractionManager.possibleAutoInteractions.Remove(this);
            return;
        }

        // remove if target leaves focus in anyway ////
        if (!WithinDistance(t) || !WithinFacingAngle(t))
        {
            InteractionManager.possibleAutoInteractions.Remove(this);
            // TrimExcess shrinks the set's storage after each removal.
            InteractionManager.possibleAutoInteractions.TrimExcess();
        }
        // add the target if it is in focus by angle and distance ///
        else
        {
            InteractionManager.possibleAutoInteractions.Add(this);
        }
    }

    private void OnManualInteractionCheck(Collider c)
    {
        if (!compatibleUseState || forceOff)
        {
            return;
        }

        // For PlayerMustBeStill, "still" means there is no input direction at all this frame.
        bool playerStill = interactionType == InteractionType.PlayerMustBeStill && PlayerInfo.inputDir == Vector3.zero;
        bool movingCorrectly = playerStill || interactionType == InteractionType.PlayerCanMove;

        // let the player know it can or cannot interact with this at this time /////
        if (interactionColliders.Contains(c))
        {
            playerStillStat = playerStill;
            movingCorrectlyStat = movingCorrectly;

            // set manual interactable from the user setting the cursor //////
            InteractionManager.manuallySetInteractable = movingCorrectly ? this : null;
        }
    }

    /// <summary>
    /// The player's position must be within distance of this object's position
    /// </summary>
    /// <param name="t">the transform that requested the check</param>
    /// <returns>if the player is within distance of this object</returns>
    public bool WithinDistance(Transform t)
    {
        if (interactDistance == 0)
        {
            return true;
        }
        // Measures to the Player singleton rather than to t, and writes distanceScore used by
        // totalAggregate.
        distance = Vector3.Distance(transform.position, Singleton<Player>.Instance.transform.position);
        distanceScore = Mathf.InverseLerp(interactDistance, 0.0f, distance);

        return (distance < this.interactDistance);
    }

    /// <summary>
    /// Compares the players position to the taget to see if the player is 'facing' the target
    /// </summary>
    /// <param name="t">the player as a transform</param>
    /// <returns>true if the player is facing the target</returns>
    public bool WithinFacingAngle(Transform t)
    {
        // automatically true if we don't need to face the angle /////
        if (interactionAngle == 0)
        {
            return true;
        }

        // get the direction from us and the player
        direction = transform.position - t.position;

        // convert these target and player 3d directions into 2d directions //
        fwd.x = t.forward.x;
        fwd.y = t.forward.z;
        dir.x = direction.x;
        dir.y = direction.z;

        // gets the signed angle betwen our target and the player , take the abosultae because we can face right or 
        // left to get a 'facing' interaction
        angle = Mathf.Abs(Vector2.Angle(fwd, dir));

        // A smaller angle means the player faces the object more squarely and scores higher.
        // Example: limit 90 and angle 45 gives 0.5.
        angleScore = Mathf.InverseLerp(interactionAngle, 0.0f, angle);

        return (angle < this.interactionAngle);
    }

    public void BeginInteraction()
    {
        // Begin events fire before the state check, so they run even when the menu won't open.
        beginEvents?.Invoke();

        if (!compatibleUseState)
        {
            return;
        }
        // open the radial menu //
        if (requestedMenu != RadialMenuType.None && requestedMenu != RadialMenuType.UseOther && requestedMenu != RadialMenuType.OneShot)
        {
            targetMenu.MoveTo(transform.position);
            targetMenu.interactionTarget = this;
            targetMenu.OpenMenu();
        }
        // OneShot interactions never become current, so they need no matching end.
        if(requestedMenu != RadialMenuType.OneShot)
        {
            InteractionManager.currentInteraction = this;
        }

        if (clickSFX != Stem.ID.None)
        {
            Stem.SoundManager.Play(clickSFX);
        }
        Highlight(true);
    }

    public void SetAutoWalkTarget()
    {
        if(walkTo)
        {
            float dist = Vector3.Distance(PlayerInfo.player.transform.position, transform.position);
            // only walk to it if we are far away from it //
            if (interactDistance == 0 || dist > interactDistance)
            {
                PlayerInfo.autoWalking = true;
                PlayerInfo.autowalkTarget = transform;
                PlayerInfo.attackAfterWalk = attackAfterWalk;
                InteractionManager.autoWalkTarget = this;
                LenState_Base.AutoWalkLedgeCheck();
            }
        }
    }

    public void EndInteraction()
    {
        endEvents?.Invoke();

        Highlight(false);

        InteractionManager.currentInteraction = null;

        // Mirrors BeginInteraction, and also skips ChangeCursor, whose objects only change the
        // cursor and are ended without a menu.
        if (requestedMenu != RadialMenuType.None && requestedMenu != RadialMenuType.UseOther && requestedMenu != RadialMenuType.OneShot && requestedMenu != RadialMenuType.ChangeCursor)
        {
            targetMenu.CloseMenu();
        }
    }

    public void Highlight(bool b)
    {
        // Visual highlight only toggles on change. Events, the cursor and lock-on still run on
        // every call.
        if(b != hover)
        {
            if(highlightOverride)
            {
                UseOldHighlight(b);
            }
            else if (cheddarHighlight)
            {
                UseCheddarHighlight(b);
            }
        }

        // highlight and change the cursor image //////
        if (b)
        {
            hoverBegin.Invoke();

            EventHandler.OnCursorChange(cursor);

            // The hover sound plays only on the transition into hover.
            if(!hover)
            if(hoverSFX != Stem.ID.None)
            {
                Stem.SoundManager.Play(hoverSFX);
            }
        }
        else
        {
            hoverEnd.Invoke();
        }

        if(lockOnTarget)
        {
            // Lock-on is not changed during an attack, so an attack keeps its target.
            if (PlayerInfo.playerState != States.Attack)
            {
                PlayerInfo.lockOnTarget = b ? transform : null;
            }
        }

        hover = b;
    }

    void UseCheddarHighlight(bool b)
    {
         if(b)
        {
            cheddarHighlight.Highlight(highlightIndex, null);
        }
        else
        {
            // The highlight is stopped only if its current profile is ours, so another profile's
            // highlight is kept.
            if(cheddarHighlight.curProfileIndex == highlightIndex)
            {
                cheddarHighlight.StopHighlight();
            }
        }
    }

    void UseOldHighlight(bool b)
    {
        if (b)
        {
            if (highlightColour)
            {
                if (highlightColour.usesInnerGlow)
                {
                    highlightOverride.innerGlowColor = highlightColour.InnerGlowColour();
                }
            }  

            highlightOverride.highlighted = b;
            if (highlightOverride.enabled != b)
            {
                highlightOverride.enabled = b;
            }
        }
        else
        {
            highlightOverride.enabled = false;
            highlightOverride.highlighted = false;
        }
    }

    bool UICompatibleWithState(States state)
    {
        foreach(States s in selectableStates)
        {
            if(s == state)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Update the interactibility depending on the state change transition /////
    /// </summary>
    /// <param name="from">when we transitioned from this state</param>
    /// <param name="to">when we transition to this state</param>
    public void SetInteractibility(States from, States to)
    {
        // forceOff outranks state compatibility and leaves the existing hover flag as it is.
        if (forceOff)
        {
            EnableInterationColliders(false);
            if(highlightOverride)
            {
                highlightOverride.highlighted = false;
                highlightOverride.enabled = false; 
            }
            return;
        }
        if (compatibleUseState && !fadeLock)
        {
            EnableInterationColliders(true);
            // While interactable, the colliders move to the Interact layer. They are not restored
            // to layerForInteraction here.
            SetInteractionLayer(LayerMask.NameToLayer("Interact"));

            // only highlight if this is the next interaction - it has been set ///
            if (InteractionManager.nextInteraction == this)
            {
                Highlight(true);
            }
        }
        else
        {
            Highlight(false);
            EnableInterationColliders(false);
            if (InteractionManager.currentInteraction == this)
            {
                EndInteraction();
            }
        }
    }

    public void EnableInterationColliders(bool b)
    {
        foreach (Collider c in interactionColliders)
        {
            if (c != null)
                c.enabled = b;
        }
    }

    public void SetInteractionLayer(LayerMask layer)
    {
        foreach (Collider c in interactionColliders)
        {
            if (c != null)
                c.gameObject.layer = layer;
        }
    }
}
