/*
 * Runs a fishing rod weapon. A cast attack resets the zone, sets up the FishingController and
 * fires the Cast animation. As the attack passes through its phases, the rod throws the line,
 * raycasts down ahead of the player to find a fishing zone and bobber spot, and then either starts
 * the minigame or cancels it. While enabled, the rod listens to FishingController crit and
 * game-state events to spawn crit effects and set a target rod bend, and Update eases the
 * animator's bend toward that target. The static ActiveRod lets the fishing player state reach
 * this rod's line.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Stem;
using Minigame;
using Minigame.Fishing;

[System.Serializable]
public class FishingRod : Weapon
{
    #region Variables

    /// <summary>
    /// Set in OnEnable and cleared in OnDisable or Deselect only if it still points at this rod, so
    /// disabling an older rod leaves a newer active rod in place.
    /// </summary>
    public static FishingRod ActiveRod { get; private set; }

    /// <summary>
    /// Passed as the layer mask to every zone raycast in CheckForFishingZone.
    /// </summary>
    public const int ZONE_CHECK_LAYERS = 1421871125;

    [Header("Fishing Attributes")]
    public float checkDistance = 5;
    public int checkSteps = 10;
    /// <summary>
    /// Length of each downward ray, measured from 3 units above the player.
    /// </summary>
    public float checkDepth = 3;
    [SerializeField]
    public Vector3[] lineRestPositions = new Vector3[4];
    [SerializeField]
    private float bendSpeed = 3;

    /// <summary>
    /// Cleared on each cast and filled during the Crit phase. The End phase reads it to decide
    /// whether to start the minigame.
    /// </summary>
    public FishingZone zone;
    /// <summary>
    /// Where the line ends. TugLineSequence dips the bobber 0.2 units below this point and then
    /// returns it here.
    /// </summary>
    public Vector3 bobberLandingPosition = Vector3.zero;

    [SerializeField]
    public Bobber bobber;
    [SerializeField]
    public FishingLineBehaviour line;

    public Animator animator;



    #endregion

    #region Property Functions

    private void Awake()
    {
        // Must run first, because the next line writes into the fetched bobber.
        FindComponents();

        bobber.line = line;
    }

    private void FindComponents()
    {
        animator = GetComponent<Animator>();
        bobber = GetComponent<Bobber>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Every subscription here has a matching removal in OnDisable.
        FishingController.IndicateFishingCrit += IndicateCritStart;
        FishingController.FishingCritResult += IndicateCritAttempt;
        FishingController.GameStateChange += OnGameStateChanged;
        EventHandler.StateChange += OnPlayerStateChange;
        ActiveRod = this;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        FishingController.IndicateFishingCrit -= IndicateCritStart;
        FishingController.FishingCritResult -= IndicateCritAttempt;
        FishingController.GameStateChange -= OnGameStateChanged;
        EventHandler.StateChange -= OnPlayerStateChange;


        // Hides the line and bobber so they do not stay in the scene while the rod is disabled.
        EnableLineAndBobber(false);

        if (ActiveRod == this)
        {
            ActiveRod = null;
        }
    }

    private void Update()
    {
        AnimateRodBend();
    }

    public override void Deselect()
    {
        base.Deselect();
        if (ActiveRod == this)
        {
            ActiveRod = null;
        }
    }

    public override void Unequip()
    {
        base.Unequip();

        EnableLineAndBobber(false);
        // Set before Cancel so that, if the fishing state sees the Cancel game state, it goes
        // straight to Grounded instead of playing the catch animation.
        Lenstate_Fishing.fastCancel = true;
        FishingController.Cancel();
    }

    public override void StartAttack()
    {
        base.StartAttack();

        // Stops a zone left over from the last cast from being used. The End phase only starts a
        // game while GameState is still Setup.
        zone = null;
        FishingController.Setup();

        animator.SetTrigger("Cast");

    }

    protected override void HandlePhaseChange()
    {
        // Phases that have no entry in ColourAttackState are ignored.
        if (!Attack.ColourAttackState.ContainsKey(currentPhase))
            return;

        switch (Attack.ColourAttackState[currentPhase])
        {
            case AttackPhases.Active:
                line.Throw();
                HandleActivePhase();
                break;
            case AttackPhases.Crit:
                // The line and bobber are shown first, and then the zone search places the line's
                // end point.
                EnableLineAndBobber(true);
                CheckForFishingZone();
                break;
            case AttackPhases.End:

                // A game starts only when a zone was found and the controller is still in Setup;
                // any other case cancels. StopAllCoroutines then cuts off any TugLineSequence that
                // is still running.
                if (zone && FishingController.GameState == MinigameState.Setup)
                {
                    FishingController.StartGame(zone);
                }
                else
                {
                    FishingController.Cancel();
                }

                StopAllCoroutines();
                break;
        }
    }

    private void CheckForFishingZone()
    {
        // Rays start 3 units above the player, so with checkDepth 3 they reach about player
        // height.
        Vector3 start = PlayerInfo.position + Vector3.up * 3;
        float stepDist = checkDistance / checkSteps;

        Vector3 hit = new Vector3();
        Vector3 zoneSurface = Vector3.zero;

        //Fire several raycasts downward forward to determine if there is a fishing zone.
        for (int i = 1; i <= checkSteps; i++)
        {
            // Each hit overwrites hit, so the farthest hit wins. Only layer-4 hits update
            // zoneSurface and are offered to FishingZone.OnFishingZoneCheck, which takes zone by
            // ref.
            Vector3 searchPos = start + PlayerInfo.player.transform.forward * i * stepDist;
            Ray ray = new Ray(searchPos, Vector3.down);

            if (Physics.Raycast(ray, out RaycastHit raycastHit, checkDepth, ZONE_CHECK_LAYERS, QueryTriggerInteraction.Collide))
            {
                hit = raycastHit.point;

                if (raycastHit.collider.gameObject.layer == 4)
                {
                    zoneSurface = raycastHit.point;
                    Debug.DrawLine(ray.origin, raycastHit.point, Color.green, 1);
                    FishingZone.OnFishingZoneCheck(raycastHit.collider, ref zone);
                }
            }
        }

        //Get the surface point of the ocean.
        if (zone)
        {
            zoneSurface = zone.GetSurfacePosition(zoneSurface);
        }
        else
        {
            // With no zone found, the current ocean zone is used instead.
            zone = FishingZone.currentOceanZone;
        }

        FishingController.SetFishingZone(zone);


        //Determine the end point of the line and move the bobber.
        Vector3 zonePos = zoneSurface != Vector3.zero ? zoneSurface :
                          hit != Vector3.zero ? hit :
                          (PlayerInfo.position + (PlayerInfo.player.transform.forward * checkDistance));

        // Vector3.zero works as a 'not found' marker. The end point is the zone surface if there
        // is one, else the last ray hit, else a point checkDistance ahead of the player at player
        // height (5 units with the defaults).
        bobberLandingPosition = zonePos;
        line.SetLineEndPoint(zonePos);
    }

    #endregion

    #region Crit Indicator Functions

    private void IndicateCritStart(FishingPattern.FishingCritType type)
    {
        // Good shows a white window; any other type shows red.
        Color color = type == FishingPattern.FishingCritType.Good ? Color.white : Color.red;

        // The indicator is parented to hitSpawn and shown for the controller's crit input window.
        CritIndicator instance = Instantiate(cosmetics.critIndicator, hitSpawn.position, hitSpawn.rotation, hitSpawn);
        instance.IndicateCritWindow(FishingController.CRIT_INPUT_WINDOW, color);
    }

    private void IndicateCritAttempt(FishingPattern.FishingCritType type)
    {
        switch (type)
        {
            case FishingPattern.FishingCritType.Good:
                Instantiate(cosmetics.critSuccess, hitSpawn.position, hitSpawn.rotation, hitSpawn);
                SoundManager.Play(cosmetics.critSound);
                break;
            case FishingPattern.FishingCritType.Bad:
                Instantiate(cosmetics.critFail, hitSpawn.position, hitSpawn.rotation, hitSpawn);
                SoundManager.Play(cosmetics.critSound);
                // AddBend clamps to 0.5–1, so a bad crit from rest jumps the bend to 0.5 rather
                // than 0.166; from 0.5 it goes to 0.666.
                AddBend(0.166f);
                break;
            case FishingPattern.FishingCritType.Miss:
                Instantiate(cosmetics.critMiss, hitSpawn.position, hitSpawn.rotation, hitSpawn);
                SoundManager.Play(cosmetics.critMissSound);
                AddBend(0.166f);
                break;
        }
    }



    #endregion

    #region Visual Functions

    public override void UseItem(AttackType attackType)
    {
        // Entering the Fishing state launches the attack that calls StartAttack.
        PlayerInfo.activeWeapon = this;
        Player.Instance.ChangeState(States.Fishing);
    }

    /// <summary>
    /// targetBend is where the bend should go; curBend is the value sent to the animator, and it
    /// moves toward the target over time.
    /// </summary>
    private float targetBend = 0;
    private float curBend = 0;

    private void SetBend(float bendAmount)
    {
        targetBend = Mathf.Clamp(bendAmount, 0, 1);
    }

    private void AddBend(float bendAdd)
    {
        // The lower bound of 0.5 keeps a visible bend after any added amount.
        targetBend = Mathf.Clamp(targetBend + bendAdd, 0.5f, 1);
    }

    private void AnimateRodBend()
    {
        // Moves at bendSpeed units per second, so the default 3 covers the full 0–1 range in about
        // a third of a second.
        curBend = Mathf.MoveTowards(curBend, targetBend, bendSpeed * Time.deltaTime);
        animator.SetFloat("BendFactor", curBend);
    }

    private void OnGameStateChanged(MinigameState state)
    {
        // The active minigame holds half bend; every other state relaxes the bend to 0.
        if (state == MinigameState.Active)
        {
            SetBend(0.5f);
        }
        else
        {
            SetBend(0);
        }
    }

    public void TugLine(float tugStrength)
    {
        // Runs on this rod, so the End phase's StopAllCoroutines can cut the sequence short.
        StartCoroutine(TugLineSequence(tugStrength));
    }

    private IEnumerator TugLineSequence(float tugStrength)
    {
        // Bends the rod and dips the bobber with sound and particles. After 0.2 s the line bites
        // and the bend and bobber reset; after another 0.1 s the line is set to Bending and
        // tugging ends.
        SetBend(tugStrength);
        bobber.tugging = true;
        bobber.targetPos = bobberLandingPosition + Vector3.down * 0.2f;
        SoundManager.Play(bobber.waterEnterSFX);
        if (bobber.waterEnterParticle)
            bobber.waterEnterParticle.Play();

        yield return new WaitForSeconds(0.2f);

        line.Bite();


        SetBend(0);
        bobber.targetPos = bobberLandingPosition;

        yield return new WaitForSeconds(0.1f);

        line.state = FishingLineBehaviour.LineState.Bending;
        bobber.tugging = false;
    }

    public void EnableLineAndBobber(bool enable)
    {
        line.gameObject.SetActive(enable);
        // Toggles the bobber's child object, not the Bobber component's own object.
        bobber.bobber.gameObject.SetActive(enable);
    }

    void OnPlayerStateChange(States from, States to)
    {
        // Only leaving the Fishing state hides the line and bobber.
        if (from != States.Fishing)
            return;

        EnableLineAndBobber(false);
    }

    #endregion
}
