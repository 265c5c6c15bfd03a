/*
 * Runs a player weapon's attack cycle. Input goes through QueueAttack and SetNextAttack,
 * UseNextAttack promotes the queued attack, and StartAttack starts its animation and timing. Each
 * later call to Use samples the current attack's colour-coded phase curve and, on a change,
 * switches hitboxes, trails, projectiles and crit windows, or ends the attack. Timing is kept as
 * start/end timestamps that atkLerp and chrgeLerp turn into 0–1 values; phase lookup, rotation and
 * vertical offset all read these values. Charge attacks pass through the charging states before
 * the normal attack path runs, and the file also builds damage-range strings for display.
 */
using System.Collections.Generic;
using UnityEngine;
using Stem;
using Ara;
using UnityEngine.InputSystem;

[System.Serializable]
public class Weapon : Equipable
{
    /// <summary>
    /// The charge cycle runs None, then Charging, optionally Holding, then Releasing. It returns to
    /// None in HandleInactivePhase, EndAllAttacks or OnEnable.
    /// </summary>
    protected enum ChargeState 
    {
        None,
        Charging,
        Holding,
        Releasing
    }
    [HideInInspector] private ChargeState chargeState = ChargeState.None;

    #region Input Logic Variables
    // Variables that indicate external circumstances.
    public bool queuedAttack = false;
    public bool isCrit = false;
    public bool critChainAttempted;
    /// <summary>
    /// How many attacks into the combo have we performed?
    /// </summary>
    public int _step = 0;
    #endregion

    #region Weapon Properties
    // Basic info about the weapon.
    public ItemProfile profile;
    /// <summary>
    /// Serves as the projectile parent for Weapon spawn locations, and as the position and parent
    /// for the crit indicator, crit-success and hit effects.
    /// </summary>
    public Transform hitSpawn;
    /// <summary>
    /// Type of the running attack. HandleAttackInput compares it with the incoming input so that
    /// only releasing the same button fires a charge attack.
    /// </summary>
    private AttackType curAtkType = AttackType.None;
    private AttackType nextAtkType = AttackType.None;
    public Ara.AraTrail[] trails;
    /// <summary>
    /// Reference to the attack the weapon is currently performing.
    /// </summary>
    protected Attack _currentAttack;
    /// <summary>
    /// Reference to the attack we will do next, if the input is there.
    /// </summary>
    protected Attack _nextAttack;
    /// <summary>
    /// Prefab to use for ranged weapons without special projectiles.
    /// </summary>
    [SerializeField] protected Projectile defaultProjectile;
    /// <summary>
    /// Hitboxes that will damage enemies.
    /// </summary>
    public Hitbox[] primaryHitBoxes;
    /// <summary>
    /// Hitboxes that will help hit other hitboxes, like shields.
    /// </summary>
    public Hitbox[] secondaryHitBoxes;
    /// <summary>
    /// Bundled in cosmetic information.
    /// </summary>
    public WeaponFXID cosmetics;
    /// <summary>
    /// Will store hit objects, so that we can't double hit them. 
    /// </summary>
    [SerializeField]
    private List<Collider> hitObjects = new List<Collider>();
    /// <summary>
    /// The modifier of damage on a crit.
    /// </summary>
    public float CritModifier { get { return critModifer; } }
    [SerializeField] private float critModifer = 2f;
    /// <summary>
    /// The chance of generating a resource in the player when you land a crit.
    /// </summary>
    [Range(0, 100)] public float critResourceChance;
    /// <summary>
    /// Damage ratios passed to attacks that don't use their own.
    /// </summary>
    [SerializeField] private DamageRatios dmgRatios = new DamageRatios();
    public DamageRatios DMGRatios { get { return dmgRatios; } }
    #endregion

    #region Attack Properties
    /// <summary>
    /// Passed to every CrossFade in StartAttack, for both the charge animation and the attack
    /// animation.
    /// </summary>
    [Range(0f, 1f)]
    public float crossFadeDuration = 0.1f;
    [Range(0f, 1f)]
    public float crossFadeOffset;

    public Attack[] basicAttacks, specialAttacks;
    #endregion
    #region Attack tracking variables
    /// <summary>
    /// What time did we enter a charge state?
    /// </summary>
    protected float chrgStart;
    /// <summary>
    /// What time will this charge time end?
    /// </summary>
    protected float chrgEnd;
    /// <summary>
    /// What time did we enter an attack state?
    /// </summary>
    protected float atkStart;
    /// <summary>
    /// When will it end?
    /// </summary>
    protected float atkEnd;
    /// <summary>
    /// What attack are we currently doing?
    /// </summary>
    public Attack currentAttack
    {
        get { return _currentAttack;}
        private set { _currentAttack = value; }
    }

    /// <summary>
    /// What attack will we be doing next?
    /// </summary>
    public Attack nextAttack
    {
        get { return _nextAttack; }
        private set { _nextAttack = value; }
    }

    /// <summary>
    /// What phase is the current attack in right now?
    /// </summary>
    protected Color currentPhase = Color.gray;
    /// <summary>
    /// Colour of the phase last handled by Use. StartAttack resets it to gray alongside
    /// currentPhase.
    /// </summary>
    protected Color lastPhase = Color.gray;
    /// <summary>
    /// Cached reference.
    /// </summary>
    protected Projectile projectile;
    /// <summary>
    /// What phase the current attack is in.
    /// </summary>
    public AttackPhases CurrentAttackPhase;
    #endregion

    #region Input and Attack Checks
    /// <summary>
    /// Axe and pickaxe weapons also react to the performed input callback, so holding the button
    /// keeps queuing swings.
    /// </summary>
    public bool autoSwing => profile != null ? profile.itemGroup == ItemGroup.Axe || profile.itemGroup == ItemGroup.Pickaxe : false;
    public bool isChargeAttack => currentAttack != null ? currentAttack.canCharge : false;
    /// <summary>
    /// Holding counts as charging, so normalTime stays at 0 and phase lookup keeps using the charge
    /// curve while a charge is held.
    /// </summary>
    public bool isCharging => chargeState == ChargeState.Charging || chargeState == ChargeState.Holding;
    /// <summary>
    /// True only on the last combo step when that final basic attack has not come off cooldown.
    /// </summary>
    public bool basicOnCoolDown => (step == basicAttacks.Length - 1) && !basicAttacks[basicAttacks.Length - 1].OffCoolDown;
    /// <summary>
    /// Ready only when a next attack exists, the phase is Queue, the queue flag is set and the
    /// current colour maps to a known phase.
    /// </summary>
    public bool queuedAttackReady => !Attack.ColourAttackState.ContainsKey(currentPhase) ? false : (nextAttack != null && IsInPhase(AttackPhases.Queue) && queuedAttack);
    /// <summary>
    /// Wraps the combo step around the number of basic attacks.
    /// </summary>
    public int step
    {
        get { return _step; }
        // Wraps through Mathf.Repeat: with 3 basic attacks, setting 3 gives 0 and setting -1 gives
        // 2, so step always indexes basicAttacks.
        set { _step = (int)Mathf.Repeat(value, basicAttacks.Length); }
    }
    /// <summary>
    /// Zero while charging, so anything sampling the attack curve sees its start until the charge
    /// is released.
    /// </summary>
    public float normalTime => isCharging ? 0 : atkLerp;
    /// <summary>
    /// Returns a float from 0 - 1 for the lerp of the attacks charge state
    /// </summary>
    public float chrgeLvl => !isCharging ? 1 : chrgeLerp;
    [HideInInspector] public float chrgeLerp; // Right now left exposed for debugging purposes and taking transition frames into account for charging attacks
    private bool HasAnyBasicAttack => basicAttacks != null && basicAttacks.Length != 0;
    private bool HasAnySpecialAttack => specialAttacks != null && specialAttacks.Length != 0;
    #endregion

    #region User Faced Commands
    /// <summary>
    /// Clears any charge left from before the weapon was disabled, so a re-enabled weapon never
    /// resumes a charge.
    /// </summary>
    protected virtual void OnEnable()
    {
        chargeState = ChargeState.None;
    }

    protected virtual void OnDisable()
    {

    }

    /// <summary>
    /// returns the abilities in the array, using the icon to show status.
    /// </summary>
    /// <returns></returns>
    public override Sprite[] GetAbilityIcons()
    {
        // Returns one icon per special attack, in array order, or null when there are none.
        if (specialAttacks == null || specialAttacks.Length == 0) return null;

        Sprite[] lst = new Sprite[specialAttacks.Length];

        for (int i = 0; i < specialAttacks.Length; i++)
        {
            lst[i] = specialAttacks[i].attkAnim.attackIcon;
        }
        return lst;
    }

    /// <summary>
    /// returns the min and max cooldown states.
    /// </summary>
    /// <returns></returns>
    public override Vector2[] GetAbilityTimes()
    {
        if (specialAttacks == null || specialAttacks.Length == 0) return null;

        Vector2[] lst = new Vector2[specialAttacks.Length];

        for (int i = 0; i < specialAttacks.Length; i++)
        {
            // x is the cooldown start time and y is the cooldown end time of the matching special
            // attack.
            lst[i] = new Vector2(specialAttacks[i].coolDownStart, specialAttacks[i].coolDownEnd);
        }
        return lst;   
    }
    public override void Select(int slotUsedFrom)
    {
        // Registers this weapon as the player's primary or secondary weapon according to its
        // activation source, then adds its movement sound layers; Deselect removes the same
        // layers.
        if (activationSource == ActivationType.Primary)
        {
            PlayerInfo.primaryWeapon = this;
        }
        if (activationSource == ActivationType.Secondary)
        {
            PlayerInfo.secondaryWeapon = this;
        }

        Player_AudioController.AddSoundLayers(stepAddOn, landAddOn, rollAddOn, jumpAddOn);
    }

    public override void Deselect()
    {
        EventHandler.OnDeselectHotbarItem(slot);

        Player_AudioController.RemoveSoundLayers(stepAddOn, landAddOn, rollAddOn, jumpAddOn);
    }

    public virtual void SetNextAttack(AttackType type) 
    {
        // A None request is ignored, so any previously chosen next attack stays in place.
        if (type == AttackType.None) {
            return;
        }
        nextAttack = GetAttack(type);
        nextAtkType = type;
    }

    public virtual Attack GetAttack(AttackType t)
    {
        if (t == AttackType.None) 
        { 
            return null; 
        };
        if (t == AttackType.Basic) 
        {
            if (!HasAnyBasicAttack) 
            { 
                return null; 
            }
            // The basic attack depends on the current combo step, so QueueAttack advances step
            // before calling SetNextAttack.
            return basicAttacks[step];
        }
        
        if (!HasAnySpecialAttack)
        {
            return null;
        }
        
        // Any non-basic type is cast to int and used directly as the index into specialAttacks.
        int index = (int)t;
        return specialAttacks[index];
    }

    public virtual void StartAttack()
    {
        // Restarts the animator but keeps the current Override-layer state, so the crossfade below
        // starts from where the pose was.
        RebindAndRestoreAnimator();

        enteredAirFrames = false;
        critChainAttempted = false;
        slamming = false;
        // Advances the animator by one frame's delta after the rebind, before the new crossfade is
        // issued.
        PlayerInfo.playerAnim.Update(Time.deltaTime);
        // The first start of a charge attack only begins charging and returns. The attack itself
        // runs when StartAttack is called again with chargeState set to Releasing.
        if (isChargeAttack && chargeState != ChargeState.Releasing) // Chain from one attack to the next.
        {
            chargeState = ChargeState.Charging;
            SetChargeTimes();
            PlayerInfo.playerAnim.CrossFade(currentAttack.chrgAnimName, crossFadeDuration, PlayerInfo.playerAnim.GetLayerIndex("Override"), crossFadeOffset);
            PlayerInfo.SetAttackSpeedMultiplier(currentAttack.chrgeAnimSpeed, true);
            return;
        }

        // Moved from above because pre-setting of custom ratios wasn't always being applied by correct move
        if (primaryHitBoxes != null && primaryHitBoxes.Length > 0)   
        {
            // Hit info goes only to the first primary hitbox. Attacks with custom ratios get null
            // here, and the rest use the weapon's dmgRatios.
            primaryHitBoxes[0].OnEnter.SetAlternativeHitInfo(currentAttack.hitInfo, isCrit, transform.root.gameObject, critResourceChance, currentAttack.hitInfo.useCustomRatios? null:dmgRatios);
        }

        SetAttackTimes();
        PlayerInfo.playerAnim.CrossFade(currentAttack.animName, crossFadeDuration, PlayerInfo.playerAnim.GetLayerIndex("Override"), crossFadeOffset);
        PlayerInfo.SetAttackSpeedMultiplier(currentAttack.playSpeed, true);
        
        // The cooldown starts only on this path, so a charge attack's cooldown begins at release,
        // not when charging starts.
        currentAttack.StartCooldown();
        currentPhase = Color.gray;
        lastPhase = Color.gray;
        queuedAttack = false;
        transform.localPosition = Vector3.zero;
        // React to our first phase change right in advance.
        HandlePhaseChange();

        EventHandler.OnEntityAttacked(PlayerInfo.player.transform, isCrit);
    }

    private void RebindAndRestoreAnimator()
    {
        Animator anim = PlayerInfo.playerAnim;
        
        // Captured before Rebind, because Rebind returns the animator to its initial state.
        AnimatorStateInfo prev =
            anim.GetCurrentAnimatorStateInfo(PlayerInfo.playerAnim.GetLayerIndex("Override"));

        // This will restart animator and set it to the initial state
        anim.Rebind();
        
        // Maintain the transition
        anim.Play( prev.shortNameHash, PlayerInfo.playerAnim.GetLayerIndex("Override"), prev.normalizedTime);
    }


    /// <summary>
    /// For example, a 1.5 s charge started at Time.time 10 ends at 11.5, and chrgeLerp maps that
    /// span to 0–1.
    /// </summary>
    protected void SetChargeTimes()
    {
        chrgStart = Time.time;
        chrgEnd = chrgStart + currentAttack.chrgDuration;
    }

    /// <summary>
    /// The attack span runs from now to now plus atkDuration; atkLerp maps it to 0–1.
    /// </summary>
    protected void SetAttackTimes()
    {
        atkStart = Time.time;
        atkEnd = atkStart + currentAttack.atkDuration;
    }

    public override void Use()
    {
        // Debug readouts are refreshed first. They do not feed back into the logic.
        normTimeReadout = normalTime;
        atkLerpReadout = atkLerp;
        pGrounded = PlayerInfo.grounded;
        airTimeAllowed = InAirFrame() || (enteredAirFrames && airSlamCapable);
        airSlamReadout = airSlamCapable;

        bool maintainAirPose = maintainingAirSlamPose;
        // Leaving the ground outside an allowed air frame cancels the attack and hands the player
        // to the Airborne state.
        if (!PlayerInfo.grounded && !airTimeAllowed)
        {
            EndAllAttacks(true);
            PlayerInfo.player.ChangeState(States.Airborne);
            return;
        }
        // Once the air pose is reached, the animation speed is set to zero so the pose holds in
        // the air.
        if (maintainAirPose && atkLerp >= currentAttack.attkAnim.airPose)
        {
            PlayerInfo.SetAttackSpeedMultiplier(0f, false);
        }
        if (maintainAirPose && PlayerInfo.grounded)
        {
            // On landing, the attack window is shifted by the time spent airborne. For example,
            // entering the air at 5 s and landing at 6 s adds 1 s to atkStart and atkEnd, so the
            // lerp resumes from the air pose.
            slamming = true;

            float time = Time.time - enterAirTime;
            atkStart += time;
            atkEnd += time;

            enteredAirFrames = false;

            PlayerInfo.SetAttackSpeedMultiplier(currentAttack.playSpeed, true);
        }


        // The sampled colour is saved first because HandlePhaseChange can call EndAllAttacks,
        // which sets currentPhase to white; lastPhase still records the sampled colour.
        if (PhaseChanged()) {
            Color newPhase = currentPhase;
            HandlePhaseChange();
            lastPhase = newPhase;
        }
        // Charging is processed after the phase step, and MoveOnYAxis always runs last.
        if (isCharging) {
            HandleCharging();
        }
        MoveOnYAxis();
    }

    /// <summary>
    /// Green on the attack's off-ground gradient marks frames where being airborne is allowed.
    /// </summary>
    private bool InAirFrame()
    {
        bool inAir = false;
        if (currentAttack != null && currentAttack.attkAnim.offGroundFrames != null)
        {
            Color curColour = currentAttack.attkAnim.offGroundFrames.Evaluate(normalTime);

            // Records enterAirTime only on the first green sample after the air pose, and only
            // when the attack can hold that pose and is not already slamming.
            if (curColour == Color.green && !enteredAirFrames && airSlamCapable && atkLerp >= currentAttack.attkAnim.airPose && !slamming)
            {
                enterAirTime = Time.time;
                enteredAirFrames = true;
            }
            inAir = curColour == Color.green;
        }

        return inAir;
    }

    /// <summary>
    /// Sets the weapon's local Y offset from the attack's curve at atkLerp, replacing any previous
    /// local position.
    /// </summary>
    private void MoveOnYAxis()
    {
        if (currentAttack == null) return;

        Vector3 scratchVector = Vector3.zero;
        
        scratchVector.y = currentAttack.attkAnim.yAxisAdjust.Evaluate(atkLerp);

        transform.localPosition = scratchVector;
    }

    public void HandleAttackInput(InputAction.CallbackContext i, AttackType atk)
    {
        // Out of the context of attacking entirely, the charge attack needs special handling.
        if (Cursor_Manager.interactingWithUI)
        {
            return;
        }
        // Releasing the button of the running charge attack fires it right away, whatever charge
        // level has been reached.
        if (atk == curAtkType && isChargeAttack && isCharging && i.canceled)
        {
            chargeState = ChargeState.Releasing;
            StartAttack();
            return;
        }

        // Starts at button press; auto-swing weapons also start on each performed callback.
        if (i.started ||
            (autoSwing && i.performed))
        {
            // An available attack still on cooldown swallows the input without queuing or logging
            // a crit.
            if (HasAttack(atk) && !GetAttack(atk).OffCoolDown)
            {
                return;
            }
            QueueAttack(atk);
            if (HasAttack(atk))
            {
                LogCrit(i);
            }
        }
    }

    /// <summary>
    /// For example, with chrgStart 10, chrgEnd 11.5 and Time.time 10.75, chrgeLerp is 0.5.
    /// InverseLerp clamps the value, so it stays at 1 once the end time passes.
    /// </summary>
    protected void HandleCharging()
    {
        chrgeLerp = Mathf.InverseLerp(chrgStart, chrgEnd, Time.time);
        if (chargeState == ChargeState.Holding) {
            return;
        }        
        // At full charge, attacks marked holdCharge wait in Holding until the button is released.
        // All others launch at once.
        if (chrgeLvl == 1f)     
        { 
            if (currentAttack.holdCharge) { 
                HoldCharge(); 
                return; 
            }        
            LaunchChargeAttack();
        }
        
    }
    /// <summary>
    /// Crossfades to the hold animation and stays in Holding. After this, HandleCharging only
    /// updates chrgeLerp until input releases the charge.
    /// </summary>
    private void HoldCharge() {
        chargeState = ChargeState.Holding;
        PlayerInfo.playerAnim.CrossFade(currentAttack.holdAnimName, 0.2f, 3);
        return;
    }

    /// <summary>
    /// Reuses StartAttack. The Releasing state makes it skip the charge branch and run the real
    /// attack.
    /// </summary>
    private void LaunchChargeAttack() {
        chargeState = ChargeState.Releasing;
        StartAttack();
    }

    private bool PhaseChanged()
    {
        // Uses the charge curve with chrgeLerp while charging, and the attack curve with
        // normalTime otherwise. Both calls need currentAttack to be set.
        currentPhase = isCharging ? currentAttack.GetChargePhase(chrgeLerp) : currentAttack.GetCurrentPhase(normalTime);   
        // A changed colour is reported once only, because Use updates lastPhase after handling it.
        bool changed = currentPhase != lastPhase;


        return changed;
    }
    protected virtual void HandlePhaseChange()
    {
        // Colours missing from the map are ignored, so Use can still record them in lastPhase
        // without any effect.
        if (!Attack.ColourAttackState.ContainsKey(currentPhase))
        {
            return;
        }
        // EndCrit runs before CurrentAttackPhase is updated. It compares the old and new colours
        // directly, relying on the key check above for currentPhase.
        EndCrit();

        if (Attack.ColourAttackState.ContainsKey(currentPhase)) {
            CurrentAttackPhase = Attack.ColourAttackState[currentPhase]; 
        }
        switch (Attack.ColourAttackState[currentPhase])
        {
            case AttackPhases.Inactive:
                HandleInactivePhase();
                break;
            case AttackPhases.Active:
                HandleActivePhase();
                break;
            case AttackPhases.Secondary:
                HandleSecondaryPhase();
                break;
            case AttackPhases.Crit:
                // A crit window shows its indicator and also resets hitboxes and cosmetics the
                // same way an inactive phase does.
                IndicateCritWindowStart();
                HandleInactivePhase();
                break;
            case AttackPhases.MaxCharge:
                IndicateCritWindowStart();
                break;
            case AttackPhases.Shoot:
                Shoot();
                break;
            case AttackPhases.SpawnProjectile:
                HandleProjectileSpawnPhase();
                break;
            // Queue and Tertiary only update CurrentAttackPhase, which QueueAttack and
            // InLastInactivePhase read.
            case AttackPhases.Queue:
            case AttackPhases.Tertiary:
                break;
            case AttackPhases.End:
                // A queued attack keeps the current one from ending here, leaving the switch to
                // UseNextAttack.
                if (queuedAttack)
                {
                    return;
                }
                EndAllAttacks(true);
                PlayerInfo.player.ChangeState(States.Grounded);
                break;
            default:
                break;
        }

    }

    /// <summary>
    /// Clearing hitObjects lets the next active phase trigger hit effects on the same colliders
    /// again. Setting None also ends a Releasing charge.
    /// </summary>
    protected void HandleInactivePhase()
    {
        hitObjects.Clear();
        EnablePrimaryHitBoxes(false);
        EnableSecondaryHitBoxes(false);
        EnableSwingCosmetics(false);
        chargeState = ChargeState.None;
    }

    protected void HandleActivePhase()
    {
        EnablePrimaryHitBoxes(true);
        EnableSwingCosmetics(true);

        // An attack's own swoosh sound takes precedence over the weapon's default swing sound.
        if (currentAttack.swoosh == ID.None) Stem.SoundManager.Play3D(cosmetics.swingSound, transform.position);
        else Stem.SoundManager.Play3D(currentAttack.swoosh, transform.position);
    }

    protected void HandleSecondaryPhase()
    {
        EnableSecondaryHitBoxes(true);
    }

    protected void HandleCritPhase()
    {
        IndicateCritWindowStart();
    }

    protected void HandleProjectileSpawnPhase()
    {
        // Uses the attack's own projectile prefab when it has one, otherwise the weapon default,
        // and does nothing if neither exists.
        if (!defaultProjectile && !currentAttack.projectilePrefab) {
            return;
        }
        Projectile newProj = currentAttack.projectilePrefab ? 
            currentAttack.projectilePrefab : defaultProjectile;

        Transform loc = GetWeaponSpawnPoint();
        projectile = GameObject.Instantiate(newProj, loc);

        projectile.transform.SetParent(loc);

        projectile.ignorePlayer = true;
    }

    protected void Shoot()
    {
        // If no SpawnProjectile phase created a projectile, one is spawned here so the shot still
        // fires.
        if (!projectile) {
            HandleProjectileSpawnPhase();
        }
        if (!projectile) {
            return;
        }
        projectile.transform.parent = null;
        projectile.transform.rotation = PlayerInfo.player.transform.rotation;

        projectile.Fire(true, this);
        // Dropping the reference makes the next Shoot or spawn phase create a fresh projectile.
        projectile = null;
    }

    /// <summary>
    /// Spawn locations other than the two handled give null, and Instantiate then creates the
    /// projectile without a parent.
    /// </summary>
    private Transform GetWeaponSpawnPoint() {
        Transform loc;
        switch (currentAttack.projectileSpawnLocation) {
            case ProjectileSpawnLocation.DefaultArrowLocation:
                loc = PlayerInfo.player.FindSnapPoint(HoldType.Arrow).follower;
                break;
            case ProjectileSpawnLocation.Weapon:
                loc = hitSpawn;
                break;
            default:
                loc = null;
                break;
        }
        return loc;
    }

    /// <summary>
    /// Special types must fall in the Special0–Special2 range and be present, affordable and off
    /// cooldown. Checking also shows a notification whenever the cost can't be purchased.
    /// </summary>
    public virtual bool HasAttack(AttackType type) {  
        if (type >= AttackType.Special0 && type <= AttackType.Special2) {
            int index = (int)type;
            bool special = (specialAttacks != null && index < specialAttacks.Length && specialAttacks[index] != null);
            bool resource = special ? Player_ResourceManager.Instance.CanPurchase(specialAttacks[index].atkCost) : true;
            if (!resource)
            {
                InventoryUI.Instance.CreateNotification("Attack Requires Resources");
            }
            return special && specialAttacks[index].OffCoolDown && resource;
        } 
        if (type == AttackType.Basic) {        
            if (!HasAnyBasicAttack)
            {
                return false;
            }
            // Basic attacks are checked only for cost at the current step, not for cooldown.
            return Player_ResourceManager.Instance.CanPurchase(basicAttacks[step].atkCost);
        }
        
        return false;
    }

    public virtual void UseNextAttack()
    {
        // Promotes the next attack and clears the next slot. currentAttack must be non-null
        // afterwards because its cooldown is read and StartAttack uses it.
        currentAttack = nextAttack;
        curAtkType = nextAtkType;

        nextAttack = null;
        nextAtkType = AttackType.None;
        EventHandler.OnCooldownStart(curAtkType, currentAttack.coolDown);
        StartAttack();
    }

    public void QueueAttack(AttackType type)
    {
        if (!HasAttack(type))
        {
            return;
        }

        // Input during Active, Crit or Queue both advances the combo and sets the queue flag.
        // Earlier input only chooses the next attack.
        if (IsInPhase(AttackPhases.Active) || IsInPhase(AttackPhases.Crit) || IsInPhase(AttackPhases.Queue))
        {
            if (type == AttackType.Basic)
            {
                StepThroughBasicCombo();
            }
            else
            {
                step = 0;
            }
            queuedAttack = true;

        }

        // For example, with 3 basic attacks at step 2 in an active phase, step wraps to 0, so
        // basicAttacks[0] becomes the next attack.
        SetNextAttack(type);
    }

    #region Critical Logic

    /// <summary>
    /// Only the first press of a chain is judged; critChainAttempted blocks later presses until
    /// EndCrit clears it.
    /// </summary>
    private void LogCrit(InputAction.CallbackContext i)
    {
        if (critChainAttempted)
        {
            return;
        }
        if (i.started == true){
                critChainAttempted = true;                    
        }
        //------------Player's LMB Pressed-----------
        if (i.started){     
            if (IsInPhase(AttackPhases.Crit))   // Crit
            {
                isCrit = true;

                IndiateCritSuccess();
                
            }
            else //FillerAttack
            {
                // Pressing outside the crit window after a successful crit marks the hitbox as
                // crit for this swing, then clears isCrit and returns before the copy below.
                if (isCrit)
                {
                    primaryHitBoxes[0].OnEnter.isCrit = true;
                    isCrit = false;
                    return;
                }   
                isCrit = false;      

            }
        }
        //------------Player's LMB Released-----------
        else if (i.performed)
        {            
            // Releasing the button while still in the crit window cancels the crit.
            if (IsInPhase(AttackPhases.Crit)) //Skip Crit Attack at Colour.Crit
            {       
                isCrit = false;            
            }
        }
        // The crit flag reaches damage only through the first primary hitbox.
        if (primaryHitBoxes != null && primaryHitBoxes.Length > 0)
        {
            primaryHitBoxes[0].OnEnter.isCrit = isCrit;
        }
    }    
    
    /// <summary>
    /// Crit state lasts through the hitting phases. Moving from Active or Secondary into a
    /// non-hitting phase clears both crit flags for the next attempt.
    /// </summary>
    private void EndCrit()
    {  
        if (!Attack.ColourAttackState.ContainsKey(lastPhase))
        {
            return;
        }
        var currentPhaseHitOn = Attack.ColourAttackState[currentPhase] == AttackPhases.Active ||Attack.ColourAttackState[currentPhase] == AttackPhases.Secondary;
        var lastPhaseHitOn = Attack.ColourAttackState[lastPhase] == AttackPhases.Active || Attack.ColourAttackState[lastPhase] == AttackPhases.Secondary;

        if (!currentPhaseHitOn && lastPhaseHitOn) {
                    isCrit = false;
                    critChainAttempted = false;
        }
    }

    #endregion
    /// <summary>
    /// Charging and holding use their own rotation sources. Otherwise the attack curve is sampled
    /// at normalTime, which needs currentAttack to be set.
    /// </summary>
    public float GetRotation()
    {
        if (chargeState == ChargeState.Charging)
        {
            return currentAttack.GetChargeRotation(chrgeLerp);
        }
        if (chargeState == ChargeState.Holding)
        {
            return currentAttack.GetHoldRotation();
        }

        return currentAttack.GetAttackRotation(normalTime);
    }

    /// <summary>
    /// An attack already queued in this window does not advance the step again, so repeated presses
    /// move the combo only once.
    /// </summary>
    public void StepThroughBasicCombo()
    {
        if (!queuedAttack)
        {
            step++;
        }
    } 
    #endregion
    #region Attack Display Logic
    /// <summary>
    /// Air-slam bookkeeping shared by Use, InAirFrame and atkLerp. slamming becomes true on landing
    /// and stops atkLerp from freezing again.
    /// </summary>
    public bool pGrounded;
    public bool airTimeAllowed;
    public bool airSlamReadout;
    public bool slamming;
    public bool enteredAirFrames;
    /// <summary>
    /// Short-circuits on airSlamCapable, so currentAttack is only read once one exists.
    /// </summary>
    public bool maintainingAirSlamPose => enteredAirFrames && airSlamCapable 
        && atkLerp >= currentAttack.attkAnim.airPose && !slamming;
    public float enterAirTime;
    /// <summary>
    /// Returns the attack lerp, accounting for when we should stay at the fist position of the air
    /// in anticipation to cut towards the ground.
    /// </summary>
    public float atkLerp
    {
        get
        {
            // For example, atkStart 2, atkEnd 3 and Time.time 2.4 give 0.4; with an air pose of
            // 0.3 and the air frames entered, 0.3 is returned instead until landing sets slamming.
            float a = Mathf.InverseLerp(atkStart, atkEnd, Time.time);
            
            if (enteredAirFrames && airSlamCapable && a >= currentAttack.attkAnim.airPose && !slamming)
            {
                return currentAttack.attkAnim.airPose;
            }
            
            return a;
        }
    }
    [Range(0,1)] public float normTimeReadout, atkLerpReadout;
    /// <summary>
    /// False when there is no current attack.
    /// </summary>
    public bool airSlamCapable => currentAttack != null ? currentAttack.attkAnim.maintainAitPose : false;

    public virtual void EnablePrimaryHitBoxes(bool enable)
    {
        // Primary hitboxes are toggled by their whole GameObject, while secondary ones only toggle
        // their collider.
        foreach (Hitbox h in primaryHitBoxes) {
            h.gameObject.SetActive(enable);
        }
    }

    public virtual void EnableSecondaryHitBoxes(bool enable)
    {
        foreach (Hitbox h in secondaryHitBoxes)
        {
            h.col.enabled = enable;
        }
    }

    public virtual void EnableSwingCosmetics(bool enable)
    {
        foreach (AraTrail a in trails)
        {
            a.emit = enable;
        }
    }

    /// <summary>
    /// The window length is scaled by play speed; a 0.4 s window at play speed 2 shows for 0.2 s.
    /// </summary>
    public virtual void IndicateCritWindowStart()
    {
        if (cosmetics.critIndicator) { 
           CritIndicator indic = GameObject.Instantiate(cosmetics.critIndicator, hitSpawn.position, hitSpawn.rotation, hitSpawn);
             indic.IndicateCritWindow((currentAttack.attkAnim.GetCritWindowDuration() / currentAttack.playSpeed)); 
        }
    }

    public virtual void IndiateCritSuccess()
    {
        if (cosmetics.critSuccess) {  
            GameObject.Instantiate(cosmetics.critSuccess,
                hitSpawn.position,
                hitSpawn.rotation, hitSpawn); 
        }
        SoundManager.Play(cosmetics.critSound);
    }

    /// <summary>
    /// Each collider triggers hit effects once until hitObjects is cleared at the next inactive
    /// phase. Crit and normal hits use separate effects, and nothing spawns without a current
    /// attack.
    /// </summary>
    protected virtual void OnTriggerEnter(Collider other)
    {
        if (currentAttack != null) {
            if (!hitObjects.Contains(other))
            {
                hitObjects.Add(other);
                if (isCrit && cosmetics.hitCrit)
                {
                    GameObject.Instantiate(cosmetics.hitCrit, hitSpawn.position,
                        hitSpawn.rotation);
                }
                else if (!isCrit && cosmetics.hitNormal)
                {
                    GameObject.Instantiate(cosmetics.hitNormal, hitSpawn.position,
                        hitSpawn.rotation);
                }
            }
        }
    }

    /// <summary>
    /// Compares only the cached CurrentAttackPhase; noKeyReturnValue does not affect the result.
    /// </summary>
    public bool IsInPhase(AttackPhases phase, bool noKeyReturnValue = false)
    {
        return CurrentAttackPhase == phase;
    }
    #endregion
    #region Reset Logic
    /// <summary>
    /// Resets all attack, combo, crit and charge state, sets the phase to None with a white colour,
    /// and clears the lock-on target.
    /// </summary>
    public void EndAllAttacks(bool cancelled) {
        HandleInactivePhase();
        
        currentPhase = Color.white;
        CurrentAttackPhase = AttackPhases.None;
        transform.localPosition = Vector3.zero;

        isCrit = false;
        queuedAttack = false;
        currentAttack = nextAttack = null;
        step = 0;
        atkStart = 0f; 
        atkEnd = 0f;
        chargeState = ChargeState.None;
        curAtkType = AttackType.None;
        nextAtkType = AttackType.None;
        currentAttack = null;
        nextAttack = null;

        EventHandler.OnPlayerAttackEnded();

        PlayerInfo.lockOnTarget = null;

        // A finished attack jumps the Override layer to its empty state; a cancelled one sets the
        // CancelAttack trigger instead.
        if (!cancelled)
        {
            PlayerInfo.playerAnim.Play("Empty State", PlayerInfo.OverrideLayer);
            return;
        }
        
        PlayerInfo.playerAnim.SetTrigger("CancelAttack");
    }

        /// <summary>
        /// False with no current attack; otherwise the attack animation judges the phase at
        /// normalTime.
        /// </summary>
        public bool InFirstInactivePhase()
    {
        if(currentAttack == null)
        {
            return false;
        }
        return currentAttack.attkAnim.IsInFirstInactivePhase(normalTime);
    }

    /// <summary>
    /// True only in the Queue phase while nothing is queued.
    /// </summary>
    public bool InLastInactivePhase()
    {
        if (queuedAttack)
        {
            return  false;
        }
        return CurrentAttackPhase == AttackPhases.Queue;
    }

    /// <summary>
    /// Seeds with the first basic damage, or the first special if there are no basics, then scans
    /// both arrays. A zero minimum is always replaced by the next value: damages 0, 5, 3 give 0,
    /// then 5, then 3.
    /// </summary>
    private int GetMinimumDamage()
    {
        float min;
        if (basicAttacks.Length != 0)
        {
            min = basicAttacks[0].hitInfo.Damage;
        }
        else if (specialAttacks.Length != 0)
        {
            min = specialAttacks[0].hitInfo.Damage;
        }
        else
        {
            min = 0;
        }

        for (int i = 0; i < basicAttacks.Length; i++)
        {
            if (basicAttacks[i].hitInfo.Damage < min || min == 0)
            {
                min = basicAttacks[i].hitInfo.Damage;
            }
        }
        for (int i = 0; i < specialAttacks.Length; i++)
        {
            if (specialAttacks[i].hitInfo.Damage < min || min == 0)
            {
                min = specialAttacks[i].hitInfo.Damage;
            }
        }

        return Mathf.RoundToInt(min);
    }

    /// <summary>
    /// Seeds like the minimum, then keeps the largest damage across both arrays before rounding.
    /// </summary>
    private int GetMaximumDamage()
    {
        float max;
        if (basicAttacks.Length != 0)
        {
            max = basicAttacks[0].hitInfo.Damage;
        }
        else if (specialAttacks.Length != 0)
        {
            max = specialAttacks[0].hitInfo.Damage;
        }
        else
        {
            max = 0;
        }

        for (int i = 0; i < basicAttacks.Length; i++)
        {
            if (basicAttacks[i].hitInfo.Damage > max)
            {
                max = basicAttacks[i].hitInfo.Damage;
            }
        }
        for (int i = 0; i < specialAttacks.Length; i++)
        {
            if (specialAttacks[i].hitInfo.Damage > max)
            {
                max = specialAttacks[i].hitInfo.Damage;
            }
        }

        return Mathf.RoundToInt(max);
    }

    /// <summary>
    /// Formats with "n0", so numbers get the current culture's group separator and no decimals;
    /// equal values print once, otherwise as "(min - max)".
    /// </summary>
    public string ConstructDamageOutput()
    {
        int min = GetMinimumDamage();
        int max = GetMaximumDamage();

        if (min == max)
        {
            return max.ToString("n0");
        }

        return "(" + min.ToString("n0") + " - " + max.ToString("n0") + ")";
    }

    /// <summary>
    /// Crit damage is Damage times critMultiplier, so 10 with a multiplier of 1.5 counts as 15. The
    /// zero-replacement rule matches GetMinimumDamage.
    /// </summary>
    private int GetMinimumCritDamage()
    {
        float min;
        if (basicAttacks.Length != 0)
        {
            min = basicAttacks[0].hitInfo.Damage * basicAttacks[0].hitInfo.critMultiplier;
        }
        else if (specialAttacks.Length != 0)
        {
            min = specialAttacks[0].hitInfo.Damage * specialAttacks[0].hitInfo.critMultiplier;
        }
        else
        {
            min = 0;
        }

        for (int i = 0; i < basicAttacks.Length; i++)
        {
            if (basicAttacks[i].hitInfo.Damage * basicAttacks[i].hitInfo.critMultiplier < min || min == 0)
            {
                min = basicAttacks[i].hitInfo.Damage * basicAttacks[i].hitInfo.critMultiplier;
            }
        }
        for (int i = 0; i < specialAttacks.Length; i++)
        {
            if (specialAttacks[i].hitInfo.Damage * specialAttacks[i].hitInfo.critMultiplier < min || min == 0)
            {
                min = specialAttacks[i].hitInfo.Damage * specialAttacks[i].hitInfo.critMultiplier;
            }
        }

        return Mathf.RoundToInt(min);
    }

    private int GetMaximumCritDamage()
    {
        float max;
        if (basicAttacks.Length != 0)
        {
            max = basicAttacks[0].hitInfo.Damage * basicAttacks[0].hitInfo.critMultiplier;
        }
        else if (specialAttacks.Length != 0)
        {
            max = specialAttacks[0].hitInfo.Damage * specialAttacks[0].hitInfo.critMultiplier;
        }
        else
        {
            max = 0;
        }

        for (int i = 0; i < basicAttacks.Length; i++)
        {
            if (basicAttacks[i].hitInfo.Damage * basicAttacks[i].hitInfo.critMultiplier > max)
            {
                max = basicAttacks[i].hitInfo.Damage * basicAttacks[i].hitInfo.critMultiplier;
            }
        }
        for (int i = 0; i < specialAttacks.Length; i++)
        {
            if (specialAttacks[i].hitInfo.Damage * specialAttacks[i].hitInfo.critMultiplier > max)
            {
                max = specialAttacks[i].hitInfo.Damage * specialAttacks[i].hitInfo.critMultiplier;
            }
        }

        return Mathf.RoundToInt(max);
    }

    /// <summary>
    /// Formats the crit damage range the same way as ConstructDamageOutput.
    /// </summary>
    public string ConstructCritDamageOutput()
    {
        int min = GetMinimumCritDamage();
        int max = GetMaximumCritDamage();

        if (min == max)
        {
            return max.ToString("n0");
        }

        return "(" + min.ToString("n0") + " - " + max.ToString("n0") + ")";
    }
    #endregion
}
