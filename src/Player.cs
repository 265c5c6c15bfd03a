using DG.Tweening;
using Flow.StatusEffects;
using KinematicCharacterController;
using MackySoft.SerializeReferenceExtensions;
using Steamworks;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.Playables;

public class Player : Singleton<Player>, IKillable, IPlayerInfo
{
    public bool fadeEvent;
    public bool drawGUI = true;
    public GameObject lenMesh;
    public ParticleSystem waterParticles;
    [SerializeField] ItemSnapPoint[] snapPoints = new ItemSnapPoint[0];
    public float waterParticleDepth = 0.5f;
    public int backPackLvl;
    public Transform backPackHolder;
    [SerializeField] public bool activeShield = false;
    [SerializeField] public bool activeTorch = false;

    public AudioSource AS
    {
        get { return _AS; }
        set { }
    }
    public Rigidbody RB
    {
        get { return _RB; }
        private set { _RB = value; }
    }

    public Player_AudioController audioController = null;
    [SerializeField] protected AudioSource _AS;
    public Rigidbody _RB;
    public Player_ResourceManager playerRecources = null;

    public Health health;
    public PlayerClothing clothing;
    public UnderTerrainChecker underTerrainChecker;
    public PlayerInput playerInput;
    public StatusEffectProcessor statusEffectProcessor;

    public int currentPrimary = -1;
    public int primaryStash = -1;
    public int secondaryStash = -1;
    public int backPackIndex = -1;

    private Shield _shield;

    public bool blockedHit; //why should the player know about this?

    public ulong playerId { get; private set; }
    public bool isLocal { get; private set; }

    public BackpackProfile backPack => DataBase_Manager.GetBackPackLvl(ref backPackLvl);

    public Shield shield
    {
        get => _shield;
        // Setting the shield only queues the value; UpdateShield applies it in order, so several
        // assignments in one frame each swap the shield's status effect off and on in turn, and
        // the getter keeps returning the old shield until then.
        set => shieldQueue.Enqueue(value);
    }

    public static int layer;

    #region Items
    public Equipable primaryItem;
    public Equipable secondaryItem;
    public Equipable backPackItem;

    public List<EquippedItem> items = new List<EquippedItem>(5);
    private Queue<Shield> shieldQueue = new Queue<Shield>();
    #endregion

    #region Movment Variables
    public KinematicCharacterMotor motor;
    #region Scheme
    int _schemeIndex;
    public float overHealDecay = 5; //Time to decay/till last
    public InputDevice[] inputSchemes = new InputDevice[2];
    public string[] inputActionMaps;
    #region Hunger Vars
    public Vector2Int hungerRange = new Vector2Int(25, 75);
    public float _hunger = 0;
    public AnimationCurve decaryRate;
    public float decay = 0.5f;
    public int drainTick = 2;
    public int lowDain = 1;
    public int maxDrain = 2;
    public int regenRate = 2;
    public int hpStarveLimit = 50;
    public float maxHunger = 100;
    private float nextDrainTick;
    private float drain;

    public float hunger
    {
        get => _hunger;
        set => _hunger = Mathf.Clamp(value, 0, maxHunger);
    }
    #endregion
    #endregion

    /// <summary>
    /// Managed states for Player Movement
    /// </summary>
    public LenState_Base[] states; //All states
    [SerializeField] LenState_Ground groundState = new LenState_Ground();
    [SerializeField] LenState_Airborne airState = new LenState_Airborne();
    [SerializeField] LenState_Swimming swimState = new LenState_Swimming();
    [SerializeField] LenState_Rolling rollState = new LenState_Rolling();
    [SerializeField] LenState_Climbing climbState = new LenState_Climbing();
    [SerializeField] LenState_Landing landingState = new LenState_Landing();
    [SerializeField] LenState_Building buildState = new LenState_Building();
    [SerializeField] LenState_Screenshot screenshotState = new LenState_Screenshot();
    [SerializeField] LenState_Attack attackState = new LenState_Attack();
    [SerializeField] LenState_Edit editState = new LenState_Edit();
    [SerializeField] LenState_Blocking blockState = new LenState_Blocking();
    [SerializeField] LenState_Hit hitState = new LenState_Hit();
    [SerializeField] LenState_Death deathState = new LenState_Death();
    [SerializeField] LenState_Parry parryState = new LenState_Parry();
    [SerializeField] LenState_Animating animatingState = new LenState_Animating();

    [SerializeField] Lenstate_Fishing fishingState = new Lenstate_Fishing();
    private void SetFishingState()
    {
        ChangeState(States.Fishing);
    }
    public LenState_Base currentState { get; private set; }

    public bool isGrounded => motor.GroundingStatus.IsStableOnGround;
    #endregion
    #region Animation Variables
    [SerializeField]
    public Animator animator;
    [Range(0f, 1f)]
    public float normalizedFallSpeed;
    public float curNormalizedValue;
    public Vector2 fallSpeedRange = new Vector2(-15f, 15f);
    public float normalizedSpeed = 0.25f;
    private Vector3 moveDir;
    private HoldAnimType pAnim;
    private HoldAnimType sAnim;
    private Vector3 relativeMoveDir;
    private string m_State = "State";
    private string m_Speed = "Speed"; //float
    private string m_ClimbState = "ClimbState"; //float
    private string m_VerticalSpeed = "VerticalSpeed"; //float
    private string m_ImpactSpeed = "ImpactSpeed"; //float 0 - 1 -> Based on how hard the player landed
    private string m_AttkSpeedModifier = "AttkSpeedModifier"; // float 0 - 1 -> percentage to change attack speed by.
    private string m_Blocking = "Blocking"; //bool
    private string m_Torch = "Torch";
    private string m_WeaponType = "WeaponType"; //float -> AnimationType
    private string m_SecondaryHoldType = "SecondaryHoldType"; // float-> AnimationType
    private string m_LookX = "LookX";
    private string m_LookY = "LookY";
    private string m_Sliding = "Sliding";

    // These settings are now based on Sprint Skill
    public float speedMultiplier { get => PlayerInfo.movementSpeedMultiplier; }
    #endregion

    //FIXED UPDATE
    private void UpdateShield()
    {
        // The queue is drained fully every frame, even when time is paused or the player is
        // frozen, so the status effects always end up matching the last shield assigned.
        while (shieldQueue.Count > 0)
        {
            Shield newShield = shieldQueue.Dequeue();
            // tick off the current shield's effects if it has any
            if (_shield)
                statusEffectProcessor.Remove(_shield.statusEffect);

            // update the shield
            _shield = newShield;
            
            // tick on on the new shield's effects if it has any
            if (_shield)
                statusEffectProcessor.Add(_shield.statusEffect);
        }
    }

    internal void ApplyStatusEffect(Flow.StatusEffects.StatusEffectDescriptor statusEffect)
    {
        statusEffectProcessor.Add(statusEffect);
    }

    private void OnApplicationFocus(bool focus)
    {
        PlayerInfo.inputDir = Vector3.zero;
        PlayerInfo.moveDir = Vector3.zero;
    }

    // scheme swapping support
    public int schemeIndex
    {
        get => _schemeIndex;
        set => ChangeInputScheme(value);
    }

    public InputDevice inputScheme => inputSchemes[_schemeIndex];

    //SUBSCIBES
    #region Subscribes
    #endregion

    //OWNER WAKE
    //CONSTRUCTOR
    #region Wake Calls
    protected override void Awake()
    {
        // Components are fetched before base.Awake so that they are already assigned when the
        // singleton base class runs its own setup on them.
        FindComponents();
        base.Awake();
        // A duplicate instance stops here and never sets up states, input or the motor.
        if (Instance != this) return;
        LevelSpawnPos = transform.position; // captureing Baseline spawn position from ispector;
        // The id falls back to 0 when Steam is not initialized, so code reading playerId must
        // accept 0.
        playerId = SteamManager.Initialized ? SteamUser.GetSteamID().m_SteamID : 0;
        isLocal = true;
        // -1 means "no slot" for all four hotbar indexes; every select and unequip path tests
        // against it.
        currentPrimary = primaryStash = secondaryStash = backPackIndex = -1;
        SetupCommands();
        SetUpStates();
        SetUpMoveInfo();
        HandleItemSnapPoints();
        // The motor needs a controller before its first update, so this follows SetUpStates, which
        // sets currentState.
        motor.CharacterController = currentState;
        layer = LayerMask.NameToLayer("Player");
    }

    private bool findStartItems = true;

    private void Start()
    {
        if (Instance != this) return;
        if (findStartItems)
        {
            FindStartingItems();

            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].profile != null && items[i].profile.itemGroup != ItemGroup.Food)
                {
                    // Only the first non-food slot is selected at start, so food is never
                    // auto-used when the game begins.
                    SelectItem(i); // this is ok, not new game
                    break;
                }
            }
            clothing.equippedCosmetics = PlayerClothing.newCharacterClothing;

            // A new game saves only the player's position and equipment at once, so an autosave
            // and checkpoint exist from the first frame.
            if (SaveManager.loadMask == SaveLoadMask.NEW_GAME_LOAD)
            {
                SaveManager.Save(
                    SaveLoadMask.PlayerPos | SaveLoadMask.PlayerEquipment,
                    writeToFile: true,
                    allowAirborneSave: true,
                    disableFurtherSaves: false,
                    "New Game Player Start"
                );
            }
        }

        SetBackPack();

        // PlayerInput component only sends move events to subscribers, we need to track the last used, and we use the PlayerInput's last used device for this, so this has to be on the player for now
        GameInputManager.playerInput = this.playerInput;
        // enforce the UI prefs for controls, for mouse or gamepad input
        ChangeInputScheme(Settings.inputIndex);
        // Called directly because PlayerInput only raises the change event on an actual device
        // switch, so the hotbar selector would otherwise not match the starting scheme.
        OnControlsChanged(playerInput);
    }

    /// <summary>
    /// Check for snap points and set them.
    /// </summary>
    void HandleItemSnapPoints()
    {
        foreach (ItemSnapPoint snap in snapPoints)
        {
            //Set snapPoint to non default target
            if (snap.target)
            {
                snap.follower.SetParent(snap.target);
                snap.follower.localPosition = Vector3.zero;
                snap.follower.localEulerAngles = Vector3.zero;
            }
        }
    }

    private void FindComponents()
    {
        motor = GetComponent<KinematicCharacterMotor>();
        animator = GetComponentInChildren<Animator>();
        health = GetComponent<Health>();
        clothing = GetComponentInChildren<PlayerClothing>();
        underTerrainChecker = GetComponent<UnderTerrainChecker>();
        playerInput = GetComponent<PlayerInput>();
    }

    private void SetupCommands()
    {

    }

    /// <summary>
    /// Fetches Player info and sets up variables in relation to movement
    /// </summary>
    void SetUpMoveInfo()
    {
        // Grounding information
        PlayerInfo.JumpPostGroundingGraceTime = 0.25f;
        PlayerInfo.JumpPreGroundingGraceTime = 0.125f;
    }
    void SetUpStates()
    {
        // The array order fixes which state is the default: index 0, the ground state, becomes the
        // starting state. ChangeState searches this array by each state's own enum value, not by
        // position.
        states = new LenState_Base[]
    {
                groundState,
                airState,
                swimState,
                rollState,
                climbState,
                landingState,
                buildState,
                screenshotState,
                attackState,
                editState,
                blockState,
                hitState,
                deathState,
                parryState,
                animatingState,
                fishingState
    };
        currentState = states[0];
    }

    private void FindStartingItems()
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].profile != null)
            {
                EquipItem(items[i].profile, false, i); // this is ok, not new game
                if (SaveManager.playerData.stacks.ContainsKey(i))
                {
                    items[i].worldItem.SetStack(i, SaveManager.playerData.stacks[i], true, false, true);
                }
            }
        }
        foreach (int i in SaveManager.playerData.stacks.Keys)
        {
        }
    }

    protected override void Subscribe()
    {
        base.Subscribe();

        EventHandler.Drop += OnUIDrop;
        EventHandler.SavePlayer += SaveData;
        EventHandler.LoadPlayer += LoadData;

        underTerrainChecker.UnderTerrain += OnUnderTerrain;
    }

    protected override void Unsubscribe()
    {
        base.Unsubscribe();

        EventHandler.Drop -= OnUIDrop;
        EventHandler.SavePlayer -= SaveData;
        EventHandler.LoadPlayer -= LoadData;

        underTerrainChecker.UnderTerrain -= OnUnderTerrain;

        // The shared input reference is cleared only if it still points at this player's
        // PlayerInput, so a newer player that already replaced it keeps its reference.
        if (Instance == this && GameInputManager.playerInput == playerInput)
        {
            // clear the GameInputManager reference if it still points at this player
            GameInputManager.playerInput = null;
        }
        // PlayerInfo is static state shared by every player, so only the live singleton resets it;
        // a destroyed duplicate must not wipe it.
        if (Instance == this)
        {
            PlayerInfo.Reset();
        }
    }

    private void OnEnable()
    {
        PlayerInfo.fallStart = transform.position.y;

        //This event is sometimes called to early and accesses an unintiallized event handler.
        // Implamented this fix for efficency, since a function would cost more resources
        // The Event handler needs to be initialized, thats all.
        EventHandler.OnHPChange(health.maxHP, health.HP);

        Cursor_Manager.CursorMoved += UpdateMouseUIMoveInteraction;
    }

    private void OnDisable()
    {
        Cursor_Manager.CursorMoved -= UpdateMouseUIMoveInteraction;
    }

    #endregion
    #region Update Calls

    private const float AbyssDepth = -100f;

    public bool usingMouseScheme;
    public bool attackSnap;
    public bool movementStartedThisFrame;
    private float nextScroll = 0;
    private float timeSinceLastCalled;
    [SerializeField] float interactionDelay = 0.1f;
    /// <summary>
    /// Update is called once per frame
    /// </summary>
    private void Update()
    {
        usingMouseScheme = GameInputManager.usingMouseScheme;
        attackSnap = Settings.attackSnap;
        GarbageManager.lasttimecollected += Time.deltaTime;
        GarbageManager.lasttimecalled += Time.deltaTime;
        if (GarbageManager.lasttimecalled > GarbageManager.timeforGC)
        {
            EventHandler.OnForceCollectGarbage();
        }
        // Hunger, animation and state input all pause while time scale is 0 or the player is
        // frozen; the shield queue and the abyss check below still run.
        if (Time.timeScale != 0f && !PlayerInfo.isFrozen)
        {       
            timeSinceLastCalled += Time.deltaTime;

            // Interaction and highlight checks run at most once per interactionDelay; with 0.1
            // that is about ten checks a second however high the frame rate.
            if (timeSinceLastCalled > interactionDelay)
            {
                EventHandler.OnAutoInteractionCheck(this.transform);
                EventHandler.OnHighLight();
                timeSinceLastCalled = 0f;
            }

            ManageHunger(); //WAS SET TO FIXED UPDATE PREVIOSLY

            HandleAnimation();

            currentState.SetInputs();
            currentState.HandleState();
        }
        UpdateShield();

        // Falling below AbyssDepth kills the player once; the Dead check stops Die from being
        // retried every frame.
        if (PlayerInfo.playerState != States.Dead && transform.position.y < AbyssDepth)
        {
            Die();
        }
    }

    // Cinemachine Snap for fade out buildings
    [SerializeField] float fadeDelay = 0.017f; //time between fade checks
    private float nextFade;
    private void FixedUpdate()
    {
        if (Time.time > nextFade)
        {
            EventHandler.OnFade();
            nextFade = Time.time + fadeDelay;
        }
    }
    #endregion

    #region Helper Methods
    public ItemProfile GetItemProfile(int i)
    {
        if (i >= items.Count || !items[i].profile)
        {
            return null;
        }
        return items[i].profile;
    }

    public Equipable GetWorldItem(int i)
    {
        if (i >= items.Count || !items[i].worldItem)
        {
            return null;
        }
        return items[i].worldItem;
    }
    #endregion

    #region Hunger

    /// <summary>
    /// Decreases the players hunger overtime.
    /// </summary>
    private void ManageHunger()
    {
        if (currentState.state == States.Dead)
            return;

        // Hunger changes once every drainTick seconds rather than every frame; with drainTick 2
        // that is every 2 seconds.
        if (Time.time > nextDrainTick)
        {
            nextDrainTick = Time.time + drainTick;
            // The curve is sampled at hunger as a fraction of 100, not of maxHunger. With decay
            // 0.5 and a curve value of 1, each tick removes 0.5 hunger; the setter clamps the
            // result to 0..maxHunger.
            hunger -= decaryRate.Evaluate(hunger / 100.0f) * decay;
            // The drain is positive in every branch of GetHungerHPDrain, so the starvation branch
            // below runs only if those settings are made negative.
            drain = GetHungerHPDrain();
            // With a negative drain, HP moves toward hpStarveLimit by at most |drain| per tick and
            // stops there; at or below the limit no starvation damage is applied.
            if (drain < 0 && health.HP > hpStarveLimit)
            {//If the Hunger drain is inflicting damage return the drain amount but don't let the Hp go below X
                health.SetHP(Mathf.MoveTowards(health.HP, hpStarveLimit, Mathf.Abs(drain)));
            }
            else if (drain > 0)
            {
                // A positive drain heals; starving and regenerating share one value, told apart by
                // its sign.
                health.SetHP(health.HP + drain);
            }

            EventHandler.OnHPChange(health.maxHP, health.HP);
        }
    }

    private float GetHungerHPDrain()
    {
        // Exactly 0 hunger is checked first so it returns maxDrain instead of the smaller lowDain.
        if (hunger == 0)
        {
            return maxDrain;
        }
        // With the default range 25..75: below 25 returns lowDain, above 75 returns regenRate, and
        // 25 to 75 inclusive returns 0.
        if (hunger < hungerRange.x)
        {
            return lowDain;
        }
        if (hunger > hungerRange.y)
        {
            return regenRate;
        }
        return 0;
    }
    #endregion

    #region Control Input Schemes

    /// <summary>
    /// Set the new input scheme and change the action map in PlayerInput
    /// </summary>
    /// <param name="targetScheme">Index of the control scheme array in player component</param>
    public void ChangeInputScheme(int targetScheme)
    {
        // The index is clamped into the scheme array, so out-of-range settings values pick the
        // first or last scheme instead of throwing. inputActionMaps must have at least as many
        // entries as inputSchemes.
        _schemeIndex = Mathf.Clamp(targetScheme, 0, inputSchemes.Length - 1);
        GameInputManager.currentActionMap = inputActionMaps[_schemeIndex];

        // While the pause menu is open the action map is left alone; the state applies it later.
        // If no pause menu exists the map is also not switched here.
        if (PauseMenu.Instance && !PauseMenu.Instance.pauseMenuActive)
        {
            currentState.SetInputActionMap();
        }
    }
    #endregion

    #region Command Methods

    void ExecuteCommands()
    {
    }
    #endregion
    private void HandleAnimation()
    {
        animator.SetInteger(m_State, (int)currentState.state);

        animator.SetBool("Grounded", PlayerInfo.grounded);

        //Setting Velocity Variable
        moveDir.x = motor.Velocity.x;
        moveDir.y = motor.Velocity.y;
        moveDir.z = motor.Velocity.z;

        // Speeds at or below 1 leave the walk animation at normal rate; only a boost above 1
        // speeds it up.
        animator.SetFloat("WalkSpeedMultiplier", PlayerInfo.movementSpeedMultiplier > 1 ? PlayerInfo.movementSpeedMultiplier : 1); //this double multiplies the animation speed on the base walk speed

        // Speed is normalized by the current state's maxSpeed, so each state's blend tree gets
        // 0..1 at that state's top speed; a state with maxSpeed 0 would divide by zero.
        animator.SetFloat(m_Speed,
                    moveDir.magnitude / currentState.maxSpeed //Normalized speed for blend tree
                );

        if (currentState.state == States.Climbing)
        {

            animator.SetInteger(m_ClimbState, (int)PlayerInfo.climbState);

            animator.SetFloat(m_VerticalSpeed, motor.Velocity.y); //might be unnecessary
        }
        else
        {
            // Vertical speed is mapped from fallSpeedRange into 0..1; with -15..15, a speed of 0
            // gives 0.5 and anything at or beyond ±15 gives 0 or 1.
            normalizedFallSpeed = Mathf.InverseLerp(fallSpeedRange.x, fallSpeedRange.y, motor.Velocity.y);
            // Eased toward the target at normalizedSpeed per second; at 0.25 a full 0..1 swing
            // takes 4 seconds, so brief bounces don't flicker the animation.
            curNormalizedValue = Mathf.MoveTowards(curNormalizedValue, normalizedFallSpeed, normalizedSpeed * Time.deltaTime);
            animator.SetFloat(m_VerticalSpeed, curNormalizedValue);
        }
        animator.SetFloat(m_ImpactSpeed, PlayerInfo.impactLerp);
        animator.SetFloat(m_AttkSpeedModifier, PlayerInfo.attackSpeedMultiplier);

        animator.SetBool(m_Blocking, activeShield);
        animator.SetBool(m_Torch, activeTorch);

        pAnim = primaryItem != null ? primaryItem.animType : HoldAnimType.Unarmed;
        sAnim = secondaryItem != null ? secondaryItem.animType : HoldAnimType.None;

        // A two-handed primary occupies both hands, so any secondary hold animation is dropped.
        if (primaryItem && primaryItem.handedness == Handedness.TwoHanded)
        {
            sAnim = HoldAnimType.None;
        }

        // With weapons holstered both layers are told None, whatever is equipped.
        animator.SetFloat(m_WeaponType,
            PlayerInfo.weaponsDrawn ? (int)pAnim : (int)HoldAnimType.None
            );

        animator.SetInteger(m_SecondaryHoldType,
            PlayerInfo.weaponsDrawn ? (int)sAnim : (int)HoldAnimType.None
            );


        relativeMoveDir = transform.InverseTransformDirection(motor.Velocity);
        // The local direction is rescaled to speed relative to maxSpeed, so half of maxSpeed
        // straight ahead gives LookY 0.5.
        relativeMoveDir = relativeMoveDir.normalized * (motor.Velocity.magnitude / currentState.maxSpeed);

        animator.SetFloat(m_LookX, relativeMoveDir.x);
        animator.SetFloat(m_LookY, relativeMoveDir.z);

        animator.SetBool(m_Sliding, PlayerInfo.sliding);
    }

    #region Movement & Input
    //UPDATE CALLS
    private void HandleCharacterInput()
    {
        currentState.SetInputs();
    }

    public IEnumerator RepositionStuckPlayer()
    {
        ScreenEffects.EnableSmoothFollow(false);
        playerInput.DeactivateInput();
        // Input stays off during the wait; stopping this coroutine early would leave input
        // deactivated and smooth follow off.
        yield return new WaitForSeconds(2);

        playerInput.ActivateInput();
        // The player is moved back to the last stable ground position only after the 2-second
        // wait, while input stays off so no movement fights the teleport.
        PlayerInfo.motor.SetPositionAndRotation(PlayerInfo.lastStableGroundPosition, Singleton<Player>.Instance.transform.rotation);
        ScreenEffects.EnableSmoothFollow(true);

        PlayerInfo.AllowJumpingWhenSliding = false;
        PlayerInfo.playerResetting = false;
        PlayerInfo.playerIsStuck = false;
        PlayerInfo.stuckCheckBegun = false;
        PlayerInfo.fallLock = false;
        PlayerInfo.fallStartHeight = 0;
    }
    
    // Runs move every frame the input is active, updates on held.
    public void OnStandardMove(InputAction.CallbackContext value)
    {
        MovementStartTrigger(value);
        PlayerInfo.inputDir.x = value.ReadValue<Vector2>().x;
        PlayerInfo.inputDir.z = value.ReadValue<Vector2>().y;
        PlayerInfo.cameraRelativeMovement = true; 
        currentState.Move();
        currentState.Look();
    }
    
    // Runs move every frame the input is active, updates on held.
    public void OnPointClickMove(InputAction.CallbackContext value)
    {
        //clear move dir if mouse over UI
        if ((Cursor_Manager.overUI && PlayerInfo.inputDir == Vector3.zero) || Cursor_Manager.clickedOnUI)
        {
            PlayerInfo.inputDir = Vector3.zero;
        }
        else
        {
            // Movement follows the cursor direction only while the action is started or performed;
            // a canceled event stops the player.
            PlayerInfo.inputDir = (value.performed || value.started) ? Cursor_Manager.Instance.dir : Vector3.zero;
        }

        MovementStartTrigger(value);
        PlayerInfo.cameraRelativeMovement = false;
        currentState.Move();
        currentState.Look();
    }

    private void UpdateMouseUIMoveInteraction()
    {
        if (Cursor_Manager.clickedOnUI)
        {
            PlayerInfo.inputDir = Vector3.zero;
        }
    }

    void MovementStartTrigger(InputAction.CallbackContext context)
    {
        // Move set to null let's us know when we've stopped performing our move action.
        if (PlayerInfo.inputDir == Vector3.zero)
        {
            // Sets true when an intended movement input is recorded.
            movementStartedThisFrame = context.ReadValue<Vector2>() != Vector2.zero;
        }
        else
        {
            movementStartedThisFrame = false;
        }
    }

    //INPUT CALLS
    public void OnJump(InputAction.CallbackContext value)
    {
        if (!PlayerInfo.isFrozen)
            currentState.Jump(value);
    }

    public void OnRoll(InputAction.CallbackContext value)
    {
        if (!PlayerInfo.isFrozen)
            currentState.Roll(value);
    }

    public void OnMap(InputAction.CallbackContext value)
    {
        if (value.performed)
        {
            CheddarMapUIManager.ToggleMap();
        }
    }

    public void OnAttack(InputAction.CallbackContext value)
    {
        if (!PlayerInfo.isFrozen)
            currentState.Primary(value);
    }

    public void OnSecondary(InputAction.CallbackContext value)
    {
        if (!PlayerInfo.isFrozen)
            currentState.Secondary(value);
    }

    public void OnSkill0(InputAction.CallbackContext value)
    {
        if (!PlayerInfo.isFrozen)
            currentState.Skill(value, 0);
    }
    public void OnSkill1(InputAction.CallbackContext value)
    {
        if (!PlayerInfo.isFrozen)
            currentState.Skill(value, 1);
    }
    public void OnSkill2(InputAction.CallbackContext value)
    {
        if (!PlayerInfo.isFrozen)
            currentState.Skill(value, 2);
    }

    public void OnScroll(InputAction.CallbackContext value)
    {
        // Zero scroll values are ignored, and scrolls arrive at most once per scrollDelay. Map
        // scrolling is not throttled because nextScroll only advances in the branch below.
        if(Time.time < nextScroll || value.ReadValue<float>() == 0)
        {
            return;
        }
        if (CheddarMapUIManager.MapOpen)
        {
            // The map gets a value clamped to -1..1 because raw wheel deltas can be much larger
            // than one notch.
            float scroll = Mathf.Clamp(value.ReadValue<float>(), -1, 1);
            CheddarMapUIManager.Instance.ScrollMap(scroll);
        }
        else if (!PlayerInfo.isFrozen)
        {
            
            nextScroll = Time.time + scrollDelay;
            currentState.Scroll(value);
        }
    }

    float scrollDelay = 0.1f;

    public void OnMoveHotbarSelector(InputAction.CallbackContext value)
    {
        // This is for binding two actions to the same dir, supported by their specific input action map
        if (value.ReadValue<float>() == 0 || !value.started || PlayerInfo.isFrozen)
        {
            return;
        }
        // Any positive value moves one slot right and any negative one slot left, whatever the
        // magnitude.
        int moveDir = value.ReadValue<float>() > 0 ? 1 : -1;
        Hotbar.instance.MoveSelector(moveDir);
    }
    #region Orbit/Pan/ zoom Input

    private Vector2 orbitPanDir = Vector2.zero; // properly axis mapped here

    #endregion
    #region ItemSelection
    public void OnUseHotbarSelection(InputAction.CallbackContext value)
    {
        if (PlayerInfo.isFrozen)
        {
            return;
        }

        // not a good hack, sadly we dont know that we have an actual index number value yet
        int index = Hotbar.instance.selectedSlot;
        bool cantInterupt = currentState.state == States.Attack;
        // True when the slot is empty or holds anything other than an item used on select; during
        // an attack only consumables may be selected.
        bool excludeConsumables = items[index].worldItem == null || items[index].profile.activationSource != ActivationType.UseOnSelect;

        // Consumables may still be used while attacking
        if (!value.started || (cantInterupt && excludeConsumables))
        {
            return;
        }
        SelectItem(index);
    }
    #endregion
    public void OnInteract(InputAction.CallbackContext value)
    {
        if (!PlayerInfo.isFrozen)
            currentState.Interact(value);
    }

    public void OnVirtualMouse_Move(InputAction.CallbackContext value)
    {
        Cursor_Manager.OnDirectionChange(value);
    }
    public void OnVirtualMouse_M0(InputAction.CallbackContext value)
    {
    }
    
    // PlayerInput action map events
    public void OnControlsChanged(PlayerInput input)
    {
        // This is purely a visual framework. Currently does not work as intebded w/ mobile.
        // Check for valid Hotbar
        if (!Hotbar.instance)
            return;

        // Only the gamepad scheme shows the hotbar selector. The selector starts on the current
        // primary only when that index is above 0; slot 0 and no primary both give 0.
        if (input.currentControlScheme == "Gamepad")
        {
            Hotbar.instance.EnableHotbarSelector(true);
            // set to primary item, if it exsist. otherwise leave at normal index
            Hotbar.instance.SetSelector(currentPrimary > 0 ? currentPrimary : 0);
            
        }
        else //other control schemes may also have selector
        {
            Hotbar.instance.EnableHotbarSelector(false);
        }
    }


    public void UseFirstFood(InputAction.CallbackContext value)
    {
        // Use the first or only food in the hotbar
        if (!value.started)
        {
            return;
        }

        int foodSlot = -1;
        for (int i = 0; i < items.Count; i++)
        {
            // The first slot whose item is used on select counts as food, scanning from slot 0, so
            // the leftmost consumable is always the one eaten.
            if (items[i].profile != null && items[i].profile.activationSource == ActivationType.UseOnSelect)
            {
                foodSlot = i;
                break;
            }
        }

        // return because we didnt find anything
        if (foodSlot == -1)
        {
            return;
        }

        // there was food found, use it
        SelectItem(foodSlot);
    }

    public void OnPause(InputAction.CallbackContext value)
    {
        if (!value.performed)
        {
            return;
        }

        // Pause first ends an open interaction; only with no interaction running does the current
        // state get the pause.
        if (InteractionManager.currentInteraction)
        {
            InteractionManager.EndInteraction();
        }
        else
        {
            currentState.Pause(value);
        }
    }
    //OVERIDE CALTS
    public void OnEdit(InputAction.CallbackContext value)
    {
        if (!PlayerInfo.isFrozen)
            currentState.OnEdit(value);
    }

    public void OnInventory(InputAction.CallbackContext value)
    {
        if (!PlayerInfo.isFrozen)
            currentState.Inventory(value);

    }

    private static bool keepInventoryOpenFromEditStates = false;

    // This is the bane of my existance. The OnCancel method is INCREDIBLY weird.
    // When pressed:     Works fine;  Prints: "On Item 1 Performed" & "On Item 1 Cancled"
    // When HELD:        Works fine;  Prints:   "On Item 1 Performed" & "On Item 1 Cancled"
    // When Not Pressed: Doesn't work; Prints: "On Item 1 Performed" & NOTHING.
    //
    // It seems that if you want the Event system to send Events correctly, you must cause an input has to happen and hold for Events to correctly execute:
    // "On Item 1 Started" -> "On Item 1 Performed" -> [Press and Hold Left Shift] -> "On Item 1 Cancled >> "On Item 1 Started"
    public void Modifier1(InputAction.CallbackContext value)
    {
        // Held while started or performed and not canceled; the canceled phase always clears it.
        modifier1 = (value.started || value.performed) && !value.canceled; //some silly layering here... "started" seems to return true as soon as he key is pressed name is silly through

        // The orbit is zeroed whenever the modifier changes, so a stick direction held when the
        // modifier is pressed does not keep rotating the camera.
        CameraController.Instance.OrbitCamera(Vector2.zero);
        if (GameInputManager.activeControlScheme == "Gamepad" && modifier1)
        {
            // Buttons dont serve a double purpose
            // When a modifier no op all others inputs until null state
            // In this case for some reason zoom dir has cached a weird value
            // Edge case of canceling interactions with modifier buttons still set 
            CameraController.Instance.zoomDir = 0; //set this 0 so it does not track while its being called to update, lol
        }
    }

    public bool modifier1 = false;

    public void Modifier2(InputAction.CallbackContext value)
    {
        modifier2 = (value.started || value.performed) && !value.canceled;
    }

    public void ModifyCameraSpeeds(InputAction.CallbackContext value)
    {
        CameraController.Instance.UseSlowSpeed(value.performed);
    }

    public void OnPan(InputAction.CallbackContext value)
    {
        CameraController.Instance.PanCamera(value.ReadValue<Vector2>());
    }

    public void OnOrbit(InputAction.CallbackContext value)
    {
        // On gamepad, holding modifier1 turns orbit input off.
        if(modifier1 && GameInputManager.activeControlScheme == "Gamepad")
        {
            //rotate built in modifier
            return;
        }
        CameraController.Instance.OrbitCamera(value.ReadValue<Vector2>());
    }

    public void OnZoom(InputAction.CallbackContext value)
    {
        bool isGamepad = GameInputManager.activeControlScheme == "Gamepad";

        // The modifier that blocks zooming depends on the control scheme
        bool modifying = isGamepad ? modifier1 : modifier2;

        // Mouse zoom is suppressed over UI so scrolling a UI list does not also zoom the camera.
        if (Cursor_Manager.overUI && !isGamepad || (isGamepad && modifying)) //make sure correct scheme
        {
            CameraController.Instance.zoomDir = 0; //set this 0 so it does not track while its being called to update, lol
        }
        else
        {
            CameraController.Instance.zoomDir = modifying ? 0 : value.ReadValue<float>();
        }
    }

    public void OnChangeFadeLevel(InputAction.CallbackContext value)
    {
        if (value.ReadValue<float>() == 0 || !value.started)
        {
            return;
        }

        // Any non-zero value steps the global fade level by one; this path does not clamp the
        // level.
        int i = value.ReadValue<float>() > 0 ? 1 : -1;
        Building.globalFadeLevel += i;
        EventHandler.OnGlobalFadeChange(Building.globalFadeLevel);
    }

    public void OnToggleBuildMenu(InputAction.CallbackContext value) { }

    public void ToggleEditMode(InputAction.CallbackContext value)
    {
        if (!value.performed)
        {
            return;
        }
        // The same input toggles: in edit mode it leaves to the ground state, otherwise it enters
        // edit unless frozen.
        if (currentState.state == States.Edit)
        {
            ExitCameraMode(value);
        }
        else
        {
            if (!PlayerInfo.isFrozen)
                PlayerInfo.player.ChangeState(States.Edit);
        }
    }

    /// <summary>
    /// Exits all camera modes and returns to the previous state
    /// </summary>
    /// <param name="value"></param>
    public void ExitCameraMode(InputAction.CallbackContext value)
    {
        if (!value.performed)
        {
            return;
        }
        // Any pending build preview is canceled before leaving, so no preview object stays behind
        // in the ground state.
        ConstructionPreviewer.conPreviewer.CancelBuild(true);
        ChangeState(States.Grounded);
    }

    /// <summary>
    /// Returns you from BuildMode back to EditMode on start or Back into Grounded on performed
    /// </summary>
    /// <param name="value"></param>
    public void BackOutOfCameraModes(InputAction.CallbackContext value)
    {
        if (!value.started)
        {
            return;
        }

        // Backing out steps one level: building returns to edit, and edit or screenshot returns to
        // the ground state.
        if (PlayerInfo.playerState == States.Building)
        {
            ConstructionPreviewer.conPreviewer.CancelBuild(true);
            ChangeState(States.Edit);
        }
        else if (PlayerInfo.playerState == States.Edit || PlayerInfo.playerState == States.Screenshot)
        {
            ChangeState(States.Grounded);
        }
    }

    public void ToScreenShotMode(InputAction.CallbackContext value)
    {
        if (!value.performed)
        {
            return;
        }

        ChangeState(States.Screenshot);
    }

    public void ToggleUI(InputAction.CallbackContext value)
    {
        if (!value.started)
        {
            return;
        }

        if (PlayerInfo.playerState == States.Screenshot)
        {
            ScreenshotMode.Instance.ToggleUIVisibility(false);
        }
    }

    public void SelectBuilding(InputAction.CallbackContext value)
    {
        if (currentState.state != States.Edit)
        {
            return;
        }

        currentState.Interact(value);
    }

    public void PlaceBuilding(InputAction.CallbackContext value)
    {
        if (currentState.state != States.Building)
        {
            return;
        }
        currentState.Interact(value);
    }

    public void RotateBuilding(InputAction.CallbackContext value)
    {
        if (currentState.state != States.Building)
        {
            return;
        }

        if (!value.started || value.ReadValue<float>() == 0)
        {
            return;
        }

        int rotDir = value.ReadValue<float>() > 0 ? 1 : -1;
        ConstructionPreviewer.instance.RotatePreviewObject(rotDir);
    }

    public void ChangeBuildingHeight(InputAction.CallbackContext value)
    {
        bool modifying = GameInputManager.activeControlScheme == "Gamepad" ? modifier1 : modifier2;
        // Height adjustment only takes input while the scheme's modifier is held and the cursor is
        // off UI; otherwise a default context is stored so the build state reads no input.
        if (Cursor_Manager.overUI || !modifying)
        {
            buildState.heightAdjustContext = new InputAction.CallbackContext();
        }
        else
        {
            buildState.heightAdjustContext = modifying ? value : new InputAction.CallbackContext();
        }
    }

    public void ChangeFadeLevel(InputAction.CallbackContext value)
    {
        if (!value.performed)
        {
            return;
        }

        bool isGamepad = playerInput.currentControlScheme == "Gamepad";

        if (value.ReadValue<float>() == 0)
        {
            return;
        }
        //noop behaviour on gamepad unless the modifier is held
        if (isGamepad && !modifier1)
        {
            return;
        }

        int dir = value.ReadValue<float>() > 0 ? 1 : -1;
        SetFadeLevel(value, Building.globalFadeLevel + dir);
    }

    public void SetFadeLevelToGround(InputAction.CallbackContext context) => SetFadeLevel(context, 0);
    public void SetFadeLevelToFloor_1(InputAction.CallbackContext context) => SetFadeLevel(context, 1);
    public void SetFadeLevelToFloor_2(InputAction.CallbackContext context) => SetFadeLevel(context, 2);
    public void SetFadeLevelToFloor_3(InputAction.CallbackContext context) => SetFadeLevel(context, 3);
    /// <summary>
    /// Floors are numbered from 0 for ground, so the roof is level 4.
    /// </summary>
    public void SetFadeLevelToRoof(InputAction.CallbackContext context) => SetFadeLevel(context, 4);

    private void SetFadeLevel(InputAction.CallbackContext context, int lvl)
    {
        if (!context.performed)
        {
            return;
        }

        // Setting any level marks global fade as in use, which stops SetBuildingFadeLevel from
        // replacing the choice; leaving a camera state clears the flag.
        Building.globalFadeInUse = true;
        Building.globalFadeLevel = lvl;

        // Begin is raised before the change so listeners are in global-fade mode when the new
        // level arrives.
        EventHandler.OnGlobalFadeBegin();
        // calls change fade level automaticaly for all cheddar buildings
        EventHandler.OnGlobalFadeChange(Building.globalFadeLevel);
    }


    public void ReelLine(InputAction.CallbackContext context)
    {
        if (!context.performed)
        {
            return;
        }
        if (currentState.state != States.Fishing)
        {
            return;
        }
        fishingState.Reel();
    }

    public void CancelFishing(InputAction.CallbackContext context)
    {
        if (!context.performed)
        {
            return;
        }
        if (currentState.state != States.Fishing)
        {
            return;
        }
        fishingState.Cancel(false);
    }

    public bool modifier2;

    private bool backPressed;

    public void ToggleScreenShotMode(InputAction.CallbackContext context)
    {
        if (!context.performed)
        {
            return;
        }

        if (PlayerInfo.playerState == States.Screenshot)
        {
            ChangeState(States.Grounded);
        }
        else
        {
            ChangeState(States.Screenshot);
        }
    }

    /// <summary>
    /// Select an item on the number indicator 1 to 5
    /// </summary>
    /// <param name="value">input value to forward to currentState</param>
    public void OnItem1(InputAction.CallbackContext value)
    {
        if (!PlayerInfo.isFrozen)
            currentState.SelectItem(value, 0);
    }

    public void OnItem2(InputAction.CallbackContext value)
    {
        if (!PlayerInfo.isFrozen)
            currentState.SelectItem(value, 1);
    }

    public void OnItem3(InputAction.CallbackContext value)
    {
        if (!PlayerInfo.isFrozen)
            currentState.SelectItem(value, 2);
    }

    public void OnItem4(InputAction.CallbackContext value)
    {
        if (!PlayerInfo.isFrozen)
            currentState.SelectItem(value, 3);
    }

    public void OnItem5(InputAction.CallbackContext value)
    {
        if (!PlayerInfo.isFrozen)
            currentState.SelectItem(value, 4);
    }

    public void OnItem6(InputAction.CallbackContext value)
    {
        if (!PlayerInfo.isFrozen)
            currentState.SelectItem(value, 5);
    }

    /// <param name="slot">Typically slot+1 = the item to select, i.e. slot 0 = item 1</param>
    public void UseItem(InputAction.CallbackContext value, int slot)
    {
        if (!value.started || PlayerInfo.isFrozen)
        {
            return;
        }
        SelectItem(slot);
    }

    public void OnEscape(InputAction.CallbackContext value)
    {
        if (PauseMenu.Instance.pauseMenuActive)
        {
            currentState.Back(value);
        }
    }

    #region Testing Input Actions
    private void DebugInputInfo(InputAction.CallbackContext value)
    {
        Debug.LogFormat("{0} = Started:{1} | Performed: {2} | Cancled: {3}", value.action.name, value.started, value.performed, value.canceled);
    }
    private string InputToString(InputAction.CallbackContext value)
    {
        return string.Format("{0} = Started:{1} | Performed: {2} | Cancled: {3}", value.action.name, value.started, value.performed, value.canceled);
    }

    public void ToggleDebugConsole(InputAction.CallbackContext value)
    {
        if (!value.started) return;
        DebugConsole.ToggleConsole();
    }

    public void DrawOrHolsterWeapons(InputAction.CallbackContext value)
    {
        if (PlayerInfo.weaponsDrawn)
        {
            HolsterWeapons(DrawHolsterType.Both);
        }
        else
        {
            DrawWeapons(DrawHolsterType.Both);
        }
    }
    #endregion
    #endregion

    #region States
    /// <summary>
    /// Changes current state to the desired state.
    /// </summary>
    /// <param name="targetState"></param>
    public void ChangeState(States targetState)
    {
        // The null check lets this run before a state exists. Asking for the state that is already
        // current does nothing, so Exit and Enter never run on a self-transition.
        if (currentState != null && currentState.state == targetState) //Added the check for null since it was needed for menus save reset
        {
            return;
        }

        // Camera transitions run before the swap because they read currentState to tell whether
        // the player is leaving a camera state.
        HandleCameraStateTransitions(targetState);

        // A target with no entry in the states array leaves the current state unchanged, but the
        // camera transition above has already run.
        foreach (LenState_Base s in states)
        {
            if (s.state == targetState)
            {
                // Order matters: the last state is recorded, the old state exits, the new one
                // enters, and only then is the motor's controller pointed at it, so motor
                // callbacks never reach a state that has not entered yet.
                PlayerInfo.lastPlayerState = currentState.state;
                currentState.Exit();
                currentState = s;
                currentState.Enter();

                motor.CharacterController = currentState;

                EventHandler.OnStateChange(PlayerInfo.lastPlayerState, targetState);

                return;
            }
        }
    }

    private void HandleCameraStateTransitions(States targetState)
    {
        bool wasInCameraState =
            currentState.state == States.Edit ||
            currentState.state == States.Screenshot ||
            currentState.state == States.Building;

        bool beinginCameraState =
            targetState == States.Edit ||
            targetState == States.Screenshot ||
            targetState == States.Building;

        // Leaving Camera State
        if (wasInCameraState && !beinginCameraState)
        {
            // Reset to activ scheme for hotbar & inventory functionalities
            ChangeInputScheme(schemeIndex);

            // Reset fade values on back to normal state.
            Building.globalFadeInUse = false;

            // Close the inventory...
            if (InventoryUI.inventoryOpen)
            {
                if (PlayerInfo.inventoryOpenState && keepInventoryOpenFromEditStates)
                {
                    InventoryUI.Instance.OpenInventory();
                }
                else
                {
                    InventoryUI.Instance.CloseInventory();
                }
            }

            // ENABLE the lenMesh
            PlayerInfo.player.lenMesh.SetActive(true);

            // Reset the camera zoom
            if (CameraController.Instance)
            {
                CameraController.Instance.offsetSpeed = 70;
                CameraController.Instance.ResetCamera();
            }
            Cursor_Manager.Instance.SetCursor(CursorTypes.Normal);
        }
        //Reset offsets and track when entering edit or screenshot mode the state of the inventory
        if (!wasInCameraState && beinginCameraState)
        {
            //Close out the quest & Achievment Sub Menu
            CheddarMapUIManager.SetActive(false);

            PlayerInfo.inventoryOpenState = InventoryUI.inventoryOpen;

            if (GameInputManager.currentActionMap != "Edit_ScreenShot_Mode")
            {
                playerInput.SwitchCurrentActionMap("Edit_ScreenShot_Mode");
                GameInputManager.UpdateCurrentActionMap();
            }
        }
    }
    #endregion
    #region Fading
    public static int dif;
    public static int floorCache;
    public static FadeState stateCache;

    public void ScrollFadeLevel(int dir)
    {
        EventHandler.OnGlobalFadeBegin(); //Legacy call for overall fade strategy
        EventHandler.OnFadeToggle(true);

        // At level 0 showing the floor there is nothing lower, and at level 4 showing walls
        // nothing higher, so these scrolls stop before any state changes.
        if (PlayerInfo.globalFadeState == FadeState.ShowFloor && Building.globalFadeLevel == 0 && dir == -1)
        {
            return;
        }
        //Block any upwards scrolls past the top
        if (PlayerInfo.globalFadeState == FadeState.ShowWalls && Building.globalFadeLevel == 4 && dir == 1)
        {
            return;
        }

        // The fade state steps through the enum; landing on Up or None means it passed the end of
        // a floor, so the level moves by one and the state wraps to the other end.
        PlayerInfo.globalFadeState += dir;

        if (PlayerInfo.globalFadeState == FadeState.Up || PlayerInfo.globalFadeState == FadeState.None)
        {
            Building.globalFadeLevel += dir;
            // The level is kept within 0..5.
            Building.globalFadeLevel = Mathf.Clamp(Building.globalFadeLevel, 0, 5);
            PlayerInfo.globalFadeState = PlayerInfo.globalFadeState == FadeState.Up ? FadeState.ShowWalls : FadeState.ShowFloor;
        }

        if (lenMesh)
        {
            // The player mesh is hidden when the shown floor is below the player's floor, so the
            // character is not drawn over a cut-away building.
            lenMesh.SetActive(Building.globalFadeLevel >= Building.playerFloorLevel);
        }

        EventHandler.OnGlobalFadeChange(Building.globalFadeLevel);
    }

    /// <summary>
    /// Call to set the building fade. Is only needed when you lastBuilding needs to be updated. Can also be called in update at no cost
    /// as it will continue to drop out of method at first check.
    /// </summary>
    public void SetBuildingFadeLevel()
    {
        // Runs once until global fade is cleared, so calling it every frame does no work after the
        // first call.
        if (Building.globalFadeInUse)
            return;
        Building.globalFadeInUse = true;
        // Outside a building the level defaults to 4, the roof.
        Building.globalFadeLevel = (PlayerInfo.currentBuilding ? Building.playerFloorLevel + GetStartOffset() : 4);
    }

    /// <summary>
    /// Returns the offset level for the construct in the previewer to determine default fade value of any "in construction" buildings
    /// or for when your walking around and your currentBuilding reads true.
    /// </summary>
    /// <returns></returns>
    private int GetStartOffset()
    {
        if (!ConstructionPreviewer.previewTarget)
        {
            return 0;
        }
        bool isConstruct = ConstructionPreviewer.previewTarget is Construct;
        Construct con = isConstruct ? (ConstructionPreviewer.previewTarget as Construct) : null;

        int type = isConstruct ? (int)con.constructType : 0;

        //If its a roof or DecoFloor
        bool isRoof = isConstruct && ((int)con.constructType & (int)(ConstructType.Roof | ConstructType.DecoFloor)) > 0;
        return 0;
    }

    #endregion


    /// <summary>
    /// Move the players motor to supplemental point from an underlying collider.
    /// </summary>
    /// <param name="checker"></param>
    private void OnUnderTerrain(UnderTerrainChecker checker)
    {
        //MOVE: the player to the sampled point.
        motor.SetPosition(checker.terrainSamplePos);
    }

    public void CalculateFallDMG()
    {
        landingState.CalculateFallDMG();
    }

    public void SetBackPack()
    {
        //Spawn in the prefab
        if (backPackHolder.childCount > 0)
        {
            Destroy(backPackHolder.GetChild(0).gameObject);
        }
        Instantiate(backPack.prefab, backPackHolder);

        //fire off any event subs waiting for the notification.
        EventHandler.OnBackPackUpgraded();

        //Cull Out of range slots
        int remove = items.Count - backPack.hotbarSlots;

        //Remove
        if (remove > 0)
        {
            items.RemoveRange(backPack.hotbarSlots, remove);
        }
        //Add
        else
        {
            // A negative count pads with empty slots; e.g. 4 items with 6 slots adds 2.
            for (int i = 0; i < Mathf.Abs(remove); i++)
            {
                items.Add(new EquippedItem(null, null));
            }
        }
    }
    #region Equipment Management

    /// <summary>
    /// Retruns an item snap if found by name
    /// </summary>
    /// <param name="pointName"></param>
    /// <returns>If null, no snap point was found</returns>
    public ItemSnapPoint FindSnapPoint(string pointName)
    {
        foreach (ItemSnapPoint point in snapPoints)
        {
            if (point.name == pointName)
            {
                return point;
            }
        }
        return null;
    }

    public ItemSnapPoint FindSnapPoint(HoldType hT)
    {
        foreach (ItemSnapPoint point in snapPoints)
        {
            if (point.holdType == hT)
            {
                return point;
            }
        }
        return null;
    }

    /// <summary>
    /// Checks to see if the specified item is in the current hotbar
    /// </summary>
    /// <param name="i"></param>
    /// <returns></returns>
    private bool ItemIsEquipped(ItemProfile i)
    {
        foreach (EquippedItem profile in items)
        {
            if (i == profile.profile)
            {
                return true;
            }
        }
        return false;
    }

    private bool ItemIsEquipped(ItemProfile i, int slot)
    {
        if (items[slot].profile == null)
        {
            return false;
        }
        if (items[slot].profile != i)
        {
            return false;
        }
        return true;
    }

    private int FindFirstAvailableSlot()
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].profile == null)
            {
                return i;
            }
        }
        return -1;
    }

    private int FindFirstAvailableOrDuplicateSlot(ItemProfile item)
    {
        for (int i = 0; i < items.Count; i++)
        {
            // An existing slot with the same item is preferred over an empty one so stacks merge;
            // -1 means no match and no free slot.
            if (items[i].profile != null && items[i].profile == item)
            {
                return i;
            }
        }
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].profile == null)
            {
                return i;
            }
        }
        return -1;
    }

    private int FindSlotWithSpace(ItemProfile item)
    {
        List<EquippedItem> allbSameResource = Player_ResourceManager.Instance.GetHotbarAllInstances(item.item.resource);
        if (allbSameResource != null && allbSameResource.Count > 0)
        {
            foreach (EquippedItem s in allbSameResource)
            {
                // Returns the first same-resource slot not yet full, else the first empty slot,
                // else -1.
                if (s.worldItem.curStack < s.worldItem.maxStack)
                {
                    return s.worldItem.slot;
                }
            }
        }
        return FindFirstAvailableSlot();
    }

    ///<summary>
    /// Uses the consumable in the slot if the slot holds one
    /// </summary>
    public bool UsingFoodInSlot(int slot)
    {
        // The loop only matches slot == i, so a slot index outside the list returns false.
        for (int i = 0; i < items.Count; i++)
        {
            if (slot == i && items[i].profile != null && items[i].profile.activationSource == ActivationType.UseOnSelect)
            {
                SelectItem(slot);
                return true;
            }
        }

        return false;
    }

    //maintains references to currently held and stashed items when items are swapped/moved around the hotbar
    public void MaintainSelectedItemsOnSwap(int from, int to)
    {
        // A swap exchanges two slots, so any tracked index pointing at either one must follow its
        // item to the other slot.
        if (from == currentPrimary)
        {
            currentPrimary = to;
            // The deselect is raised for the old index and the select for the new index, using the
            // item as it still sits in 'from', since the list itself has not moved yet.
            EventHandler.OnDeselectHotbarItem(from);
            EventHandler.OnSelectHotbarItem(items[from].profile, to, items[from].worldItem);
        }
        else if (to == currentPrimary)
        {
            currentPrimary = from;
            EventHandler.OnDeselectHotbarItem(from);
            EventHandler.OnSelectHotbarItem(items[to].profile, from, items[to].worldItem);
        }

        if (from == primaryStash)
        {
            primaryStash = to;
        }
        else if (to == primaryStash)
        {
            primaryStash = from;
        }

        if (from == secondaryStash)
        {
            secondaryStash = to;
        }
        else if (to == secondaryStash)
        {
            secondaryStash = from;
        }

        if (from == backPackIndex)
        {
            backPackIndex = to;
        }
        else if (to == backPackIndex)
        {
            backPackIndex = from;
        }
    }

    private void CombineFoodStacks(int from, int to)
    {
        if (items[from].profile != items[to].profile)
        {
            return;
        }
        // A full target stack leaves both slots untouched.
        if (items[to].worldItem.curStack == items[to].worldItem.maxStack)
        {
            return;
        }

        int space = items[to].worldItem.maxStack - items[to].worldItem.curStack;
        // Moves as much as fits; e.g. target 7 of 10 and source 5 moves 3, leaving source 2 and
        // target 10.
        int toAdd = items[from].worldItem.curStack >= space ? space : items[from].worldItem.curStack;

        items[from].worldItem.curStack -= toAdd;
        items[to].worldItem.curStack += toAdd;

        EventHandler.OnItemStackUpdate(from, items[from].worldItem.curStack, SlotSource.Hotbar);
        EventHandler.OnItemStackUpdate(to, items[to].worldItem.curStack, SlotSource.Hotbar);

        // Eat the food.
        if (items[from].worldItem.curStack == 0)
        {
            UnEquipItem(from);
        }
    }

    /// <summary>
    /// Function that spawns in the pre defined gameobject from the item profile in the equipment slot specifed.
    /// This will NOT safely spawn the object and destory the original, it needs to be called when you want
    /// to replace this specific slot... no checks are made before this is spawned.
    /// Ran during add to hotbar attempts and during equip food
    /// </summary>
    /// <param name="item"></param>
    /// <param name="slot"></param>
    public void SpawnAndPositionItem(ItemProfile item, int slot)
    {
        // The snap point comes from the item's holder type; a missing snap point makes the
        // Instantiate below throw.
        ItemSnapPoint snapPoint = FindSnapPoint(item.Item.holder);
        Equipable equip =
                Instantiate(
                    item.Item,
                    snapPoint.follower.position,
                    snapPoint.follower.rotation,
                    snapPoint.follower); //Spawn from on player based snap points

        // The slot entry is replaced outright, so any previous world item here must already be
        // unequipped or it is orphaned.
        items[slot] = new EquippedItem(item, equip);
        equip.slot = slot;                      //Equips it in the item holding slot
        equip.transform.SetParent(snapPoint.follower);   //Sets the parent to the correct holder on the character
        equip.transform.localPosition = Vector3.zero;                     //Sets the position correctly
        equip.transform.localRotation = Quaternion.identity;              //Sets the rotation correctly
        // Spawned items start hidden; selecting them is what shows them.
        equip.gameObject.SetActive(false);
    }

    /// <summary>
    /// Equips any weapon/armor item to the slot
    /// </summary>
    /// <param name="item">The new ItemProfile to equip to the slot</param>
    /// <param name="reshuffle">Boolean about if this action is a reshuffle action e.i if an item is moved within the hotbar</param>
    /// <param name="slot">The slot index of the Equipment array where th user would like to equip the item</param>
    /// <remarks>
    /// This method will spawn and position the new item correctly, destory any old items in the slots, as well as update the UI for
    /// UIController classes that are currently active.
    /// </remarks>
    public void EquipItem(ItemProfile item, bool reshuffle, int slot = -1)
    {
        //Unequip and destory old item and profile
        if (items[slot].profile && items[slot].profile != item)
        {
            if (items[slot].worldItem && items[slot].worldItem.gameObject.activeSelf)
            {
                EventHandler.OnDeselectHotbarItem(slot);
                items[slot].worldItem.Deselect();
            }

            UnEquipItem(slot);
        }

        //Keep backup refernce, update profile only (key for hotbar shuffle)
        items[slot] = new EquippedItem(item, items[slot].worldItem);

        //if we are NOT performing a hotbar resuffle action, spawn in the hotbar at the index location
        if (!reshuffle)
        {
            SpawnAndPositionItem(item, slot);
        }

        // Both paths must leave a world item in the slot; a reshuffle into a slot with none throws
        // here.
        items[slot].worldItem.Equip(slot, 0); //Go through the worldItem and equip it.
        EventHandler.OnEquipItem(item, slot);
        EventHandler.OnAfterEquip(item);
    }

    public void PickupFood(ItemProfile item)
    {
    }

    /// <summary>
    /// Function called from either the hotbar in-place or from the UI Drag handler in the hotbar. 
    /// Checks to see if the Food items are the same or not and adds them together up to the slot max.
    /// Ran from Hotbar index input calls and during inventory dragging events.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="amount"></param>
    /// <param name="slot"></param>
    /// <param name="reshuffle"></param>
    public void EquipFood(ItemProfile item, int amount, int slot = -1, bool reshuffle = false, bool removeResources = true)
    {
        if (item.item.resource == null)
        {
            return;
        }

        // With none of the resource in storage, nothing is equipped.
        if (Player_ResourceManager.Instance.GetResourceAmount(item.item.resource, false) < 1)
        {
            return;
        }

        // A negative slot means no slot was given, so the first non-full stack of the same
        // resource or an empty slot is used; a full hotbar does nothing.
        if (slot < 0) //Implies no index was set, auto adds to the earliest avaliable open slot if any left.
        {
            slot = FindSlotWithSpace(item);
            if (slot < 0)
            {
                return;
            }
        }

        //Somebody wants to overeide set the slot place with food and the slot has does NOT have food
        if (items[slot].profile != null && items[slot].profile != item) //Warning if changed, 
        {
            UnEquipItem(slot);
            SpawnAndPositionItem(item, slot);
            items[slot].worldItem.SetStack(slot, amount, true, false, true);
        }
        //The same item is being equipped as a slot is filled
        else if (items[slot].profile == item) //CAUTION!
        {
            // A normal equip adds to the stack already there; a reshuffle sets the count, since
            // the amount is the whole moved stack.
            if (!reshuffle)
            {
                items[slot].worldItem.AddToStack(slot, amount, true);
            }
            else
            {
                items[slot].worldItem.SetStack(slot, amount, true, false, true);
            }
        }
        else //No Item is in the slot
        {
            // In this branch the profile was null, so this flag is false here and only the spawn
            // path below runs.
            bool foundSlot = items[slot].profile != null;

            if (foundSlot) //Warning if changed, this currently overrides items pending destory
            {
                items[slot] = new EquippedItem(item, items[slot].worldItem);
            }

            if (!reshuffle)
            {
                SpawnAndPositionItem(item, slot);
                items[slot].worldItem.SetStack(slot, amount, true, false, removeResources);
            }

            if (foundSlot && (bool)(items[slot].worldItem))
            {
                items[slot].worldItem.Equip(slot, 0); //Go through the worldItem and equip it.
            }
            if (!reshuffle && foundSlot && (bool)(items[slot].worldItem))
            {
                items[slot].worldItem.AddToStack(slot, amount, true);
            }
            else if (foundSlot && (bool)(items[slot].worldItem))
            {
                items[slot].worldItem.SetStack(slot, amount, true, false, true);
            }
        }

        //Update other UI elements curStack/
        EventHandler.OnEquipItem(item, slot);
        // A slot left without a world item reports a stack of 0 to the UI.
        int cur = items[slot].worldItem ? items[slot].worldItem.curStack : 0;
        EventHandler.OnItemStackUpdate(slot, cur, SlotSource.Hotbar);
    }
    #endregion
    #region Item Events
    private void OnUIDrop(ItemSlot start, ItemSlot end = null)
    {
        if (start == null || start.item == null)
            return;

        bool isConsumable = start.item.activationSource == ActivationType.UseOnSelect;
        // True when dropping onto an empty slot or onto any slot other than the current primary.
        bool notHotBar = end && end.Item == null || (end && (end.slotNumber != currentPrimary));
        bool foodInterupt = isConsumable && notHotBar;
        // Consumables may still be dropped while attacking
        if (currentState.state == States.Attack && !foodInterupt)
        {
            return; //if we are attacking no dropping!
        }

        ItemProfile i = start.Item;                           //Swaps the proipfles with reference handling
        ItemProfile f = end != null ? end.item : null;

        if (start.handler.Source == SlotSource.Hotbar)
        {
            //Dragging from hotbar to storage
            if ((end == null || (end.handler.Source != SlotSource.Hotbar)))
            {
                EventHandler.OnDeselectHotbarItem(start.slotNumber);
                UnEquipItem(start.slotNumber);              //Only have to unequip
            }
            else //If in the same inventory space
            {
                // Food onto the same food merges stacks; every other pair swaps slots.
                bool bothFood = f && (i.itemGroup == ItemGroup.Food && f.itemGroup == ItemGroup.Food);
                bool sameFood = f && (i.item == f.item);

                if (bothFood && sameFood) //If the two items were sameish
                {
                    CombineFoodStacks(start.slotNumber, end.slotNumber);
                }
                else
                {
                    SwapHotbarItems(start.slotNumber, end.slotNumber);
                }
            }
        }
        else
        {//Clear to equip to hotbar
            if (!CanEquipItem(start, end))
            {
                return;
            }

            if (end.handler.Source == SlotSource.Hotbar)
            {
                if (start.handler.Source == SlotSource.Storage && ItemIsEquipped(start.item))
                {//Equipped and from the player inventory
                    EquippedItem profile = items[end.SlotNumber];  // TargetItem Swap Ref
                    int currentResource = Player_ResourceManager.Instance.GetResourceAmount(i.item.resource, false); // Get the ammount that the player currently has
                    if (currentResource < 1)
                    { //No resource, close this method correctly for end events
                        return;
                    }
                    if (profile.worldItem && profile.worldItem.resource != null && (profile.profile == start.item))  // Swap Places & ++ AddToStack
                    {
                        int slot = FindSlotWithSpace(start.item);
                        profile.worldItem.AddToStack(slot, currentResource, true);
                    }
                    else                                                                            // SetStack in new space
                    {
                        EquipFood(start.item, start.Item.Item.maxStack, end.slotNumber, start.handler.Source == SlotSource.Hotbar);
                    }
                    return;
                }
                else
                {
                    // An occupied target first moves its item to the first empty slot, so the drop
                    // does not destroy it; on a full hotbar the target is simply overwritten.
                    int firstSlot = FindFirstAvailableSlot();
                    if (firstSlot > -1 && end.item)
                    {
                        SwapHotbarItems(end.slotNumber, firstSlot);
                    }

                    if (i.itemGroup == ItemGroup.Food)
                    {
                        // Food is given one slot-stack of its resource, not the dragged count.
                        EquipFood(i, i.item.resource.slotStackAmount, end.slotNumber);
                    }
                    else
                    {
                        EquipItem(start.item, false, end.slotNumber);
                    }

                }
            }
        }
    }
    private void MaintainItemCache(ItemSlot start, ItemSlot end)
    {
        bool primarySlot = (end.SlotNumber == currentPrimary) && !(start.item.itemGroup == ItemGroup.Food);
        bool secondarySlot = end.slotNumber == secondaryStash;
        if (primarySlot || secondarySlot)
        {
            Hotbar.instance.DeactivateAbilityIcons();
            items[end.slotNumber].worldItem.Deselect();
        }
        if (primarySlot)
        {
            currentPrimary = end.slotNumber;
            SelectPrimary(currentPrimary);
        }
    }

    #endregion
    private bool CanEquipItem(ItemSlot start, ItemSlot end)
    {
        if (!end)
        {
            return false;
        }

        // An empty target always accepts; a non-food item is refused only when it is dropped onto
        // itself.
        if (end.item == null)
        {
            return true;
        }

        if (start.item.itemGroup != ItemGroup.Food)
        {
            return start.item != end.item;
        }

        EquippedItem i = new EquippedItem(items[end.SlotNumber]);   //Creates a deep copy of the existing slot [Copy by Value]
        i.profile = start.Item;                                       //Sets the preview value to the new resource profile
        Scriptable_Resource resource = i.profile ? i.profile.item.resource : null; //get the scriptable object of the new resource

        // Food is accepted only if it maps to a resource and the player owns some of it.
        if (!resource)
        {
            return false;
        }
        // The players amount of this resource they have
        return playerRecources.GetResourceAmount(resource, true) > 0;
    }
    #region Select Methods
    /// <summary>
    /// Call to select an item for use on the hotbar.
    /// </summary>
    /// <param name="slot"></param>
    public void SelectItem(int slot, bool hotbarSwap = false)
    {
        // guard against empty slots
        bool invalidSlot = slot >= items.Count;
        // A slot without a world item is ignored; negative slots are not guarded and index out of
        // range.
        bool nullEquip = !invalidSlot && items[slot].worldItem == null;
        // Invalide Ref or not Set yet
        if (invalidSlot || nullEquip)
            return;

        // The item's activation source decides the route; a source matching none of these four
        // does nothing.
        if (items[slot].profile.Item.activationSource == ActivationType.Primary)
        {
            SelectPrimary(slot);
        }
        else if (items[slot].profile.Item.activationSource == ActivationType.Secondary)
        {
            SelectSecondary(slot, hotbarSwap);
        }
        else if (items[slot].profile.Item.activationSource == ActivationType.UseOnSelect)
        {
            SelectConsumable(slot);
        }
        else if (items[slot].profile.Item.activationSource == ActivationType.Backpack)
        {
            SelectBackpackItem(slot);
        }
    }

    public void ScrollThroughHotBar(int direction)
    {
        if (InventoryUI.inventoryOpen && Cursor_Manager.overUI)
        {
            return;
        }
        // Scanning starts one step from the current primary, or at the direction itself when
        // nothing is held; Mathf.Repeat wraps it, e.g. slot 0 minus 1 in 5 slots gives 4.
        int targetSlot = (int)Mathf.Repeat(currentPrimary > -1 ? currentPrimary + direction : direction, items.Count);
        // At most Count+1 steps are taken; reaching the current primary again means no other
        // primary exists and the selection stays.
        for (int i = 0; i <= items.Count; i++)
        {
            targetSlot = (int)Mathf.Repeat(targetSlot, items.Count);
            if (targetSlot == currentPrimary)
            {//Returns to default weaponless, (unarmed) method current state 
                return;
            }
            if (items[targetSlot].profile != null && items[targetSlot].worldItem && items[targetSlot].worldItem.activationSource == ActivationType.Primary)
            {
                SelectPrimary(targetSlot);
                return;
            }
            targetSlot += direction;
        }
    }

    private void SelectPrimary(int slot)
    {
        if (items[slot].profile == null)
        {
            return;
        }

        // Two-handed items stash and holster the one-handed pair first; one-handed items bring
        // back any stashed secondary.
        if (items[slot].profile.Item.handedness == Handedness.TwoHanded)
        {//Deequip eqippied items.
            HandleCacheWhenTwoHanding(slot);
        }
        else //One Handed
        {
            RestoreCachedSecondary();
        }

        // The old primary is hidden and deselected before the new one is assigned, so two
        // primaries are never active together.
        if (primaryItem)
        {
            primaryItem.gameObject.SetActive(false);
            primaryItem.Deselect();
        }

        //Equip new primary
        primaryItem = items[slot].worldItem;
        primaryItem.gameObject.SetActive(true);
        items[slot].worldItem.gameObject.SetActive(true); //Hack to prevent 2 object instanes are spawned and not despawned after gettin started

        currentPrimary = slot;
        //Pass the correct draw value:
        DrawWeapons(items[slot].profile.Item.handedness == Handedness.TwoHanded ? DrawHolsterType.Primary : DrawHolsterType.Both);

        primaryItem.Select(slot);
        EventHandler.OnSelectHotbarItem(items[slot].profile, slot, items[slot].worldItem);
    }

    private void SelectSecondary(int slot, bool hotbarSwap = false)
    {
        if (!hotbarSwap)
        {
            //Deselect secondary type, or selecting a secondary item with a primary 2handed equipped
            if (items[slot].profile == null || (primaryItem && primaryItem.handedness == Handedness.TwoHanded))
            {
                secondaryStash = slot;      //Cache the dropped secondary
                if (primaryStash == -1)
                {
                    for (int j = 0; j < items.Count; j++)
                    {
                        //Find the first slot with a one-handed type staff to index to the primaryStash
                        if (items[j].profile != null && items[j].worldItem != null && items[j].worldItem.handedness == Handedness.OneHanded && items[j].worldItem.activationSource == ActivationType.Primary)
                        {
                            primaryStash = j;
                            break;
                        }
                    }
                }
                // -1 only records the secondary stash and returns before any item is touched.
                if (slot == -1)
                {
                    return;
                }
                if (primaryStash >= 0)
                {
                    SelectPrimary(primaryStash);
                    return;
                }
                //Reset back to unarmed
                if (primaryItem)
                {
                    animator.SetFloat(m_WeaponType, (float)HoldAnimType.Unarmed);
                    PlayerInfo.primaryWeapon = null;
                    primaryItem.gameObject.SetActive(false);
                    primaryItem.Deselect();

                    EventHandler.OnDeselectHotbarItem(currentPrimary);

                    primaryItem = null;
                }
            }

            #region Handle Secondary Selection
            if (secondaryItem)
            {
                EventHandler.OnDeselectHotbarItem(secondaryStash);
                secondaryItem.gameObject.SetActive(false);
                secondaryItem.Deselect();
            }

            // Selecting the secondary already held toggles it off and clears its stash.
            if (secondaryItem == items[slot].worldItem) //last item is the one selected
            {
                secondaryItem.Deselect();
                EventHandler.OnDeselectHotbarItem(secondaryStash);
                secondaryItem = null;
                secondaryStash = -1;
            }
            else
            {
                secondaryItem = items[slot].worldItem;
                secondaryItem.Select(slot);
                secondaryStash = slot;
                secondaryItem.gameObject.SetActive(true); //Visualize the selected item
            }
            #endregion
            #region Handle BackPackItem Selection
            // The backpack slot and the secondary cannot both hold a torch; selecting a secondary
            // torch drops the backpack torch. SelectBackpackItem does the reverse.
            if (backPackItem && secondaryItem && backPackItem.animType == HoldAnimType.Torch && secondaryItem.animType == HoldAnimType.Torch)
            {
                backPackItem.gameObject.SetActive(false);
                backPackItem.Deselect();
                backPackItem = null;
                EventHandler.OnDeselectHotbarItem(backPackIndex);
                backPackIndex = -1;

            }
            #endregion
        }
        DrawWeapons(DrawHolsterType.Both);

        EventHandler.OnSelectHotbarItem(items[slot].profile, secondaryStash, items[slot].worldItem);

        // With no secondary there is nothing to block with, so the shield is cleared through the
        // queue.
        if (secondaryItem == null)
        {
            shield = null;
        }
    }

    private void SelectConsumable(int slot)
    {
        items[slot].worldItem.Select(slot);
    }

    private void SelectBackpackItem(int slot)
    {
        if (items[slot].profile == null)
        {
            return;
        }

        if (backPackItem)
        {
            backPackItem.gameObject.SetActive(false);
            backPackItem.Deselect();

            //Selecting the same backpack item toggles it off
            if (items[slot].worldItem == backPackItem)
            {
                backPackItem.gameObject.SetActive(false);
                EventHandler.OnDeselectHotbarItem(backPackIndex);
                backPackItem = null;
                backPackIndex = -1;
                return;
            }

        }

        backPackItem = items[slot].worldItem;
        backPackIndex = slot;
        backPackItem.Select(slot);
        backPackItem.gameObject.SetActive(true);

        EventHandler.OnSelectHotbarItem(items[slot].profile, slot, items[slot].worldItem);

        if (secondaryItem && backPackItem.animType == HoldAnimType.Torch && secondaryItem.animType == HoldAnimType.Torch)
        {//Explicit control of back pack and and holder
            secondaryItem.gameObject.SetActive(false);
            secondaryItem.Deselect();
            secondaryItem = null;
            EventHandler.OnDeselectHotbarItem(secondaryStash);
            secondaryStash = -1;
        }
    }

    /// <summary>
    /// Handle the hiding of items being overridden by a newly selected item.
    /// </summary>
    /// <param name="slot"></param>
    private void HideOverridenItems(int slot)
    {
        if (items[slot].profile.Item.handedness == Handedness.TwoHanded)
        {
            // Lose any primary, become Primary, we know one always exsist at the top level range
            if (primaryItem) { primaryItem.gameObject.SetActive(false); }
            if (secondaryItem) { secondaryItem.gameObject.SetActive(false); secondaryItem = null; }
            primaryItem = items[slot].worldItem; currentPrimary = slot; return;
        }

        if (items[slot].profile.Item.activationSource == ActivationType.Primary)
        {
            // Lose any primary, become Primary, we know one always exsist at the top level range
            if (primaryItem) { primaryItem.gameObject.SetActive(false); }
            primaryItem = items[slot].worldItem; currentPrimary = slot;

            RestoreCachedSecondary();
        }
        else if (items[slot].profile.Item.activationSource == ActivationType.Secondary)
        {
            if (primaryItem && primaryItem.handedness == Handedness.TwoHanded) { return; }
            // Lose any secondary, become Secondary, we dont know any exist always exsist
            if (secondaryItem) { secondaryItem.gameObject.SetActive(false); }
            if (secondaryItem == items[slot].worldItem) { secondaryItem = null; secondaryStash = -1; return; }
            else { secondaryItem = items[slot].worldItem; secondaryStash = slot; }
        }
        else if (items[slot].profile.Item.activationSource == ActivationType.UseOnSelect)
        {
            items[slot].worldItem.Select(slot);
        }
    }

    /// <summary>
    /// Called when a two-handed primary weapon is equipped/selected.
    /// Deselects any two-handed or two one-handed items on the user character if the user swaps between
    /// a one-handed primary to a two-handed primary within thier hotbar.
    /// </summary>
    /// <param name="slot"></param>
    private void HandleCacheWhenTwoHanding(int slot)
    {
        //Primary/One-handed transition
        if (primaryItem && primaryItem.handedness == Handedness.OneHanded)
        {
            // The one-handed primary's slot is remembered so picking a secondary later can bring
            // it back.
            primaryStash = currentPrimary;
            HolsterWeapons(DrawHolsterType.Primary);
        }

        //Secondary/Two-handed Transitions
        if (secondaryItem)
        {
            HolsterWeapons(DrawHolsterType.Secondary);
            secondaryItem.Deselect();
            // The select event with slot -1 tells listeners the secondary left its slot.
            if (secondaryStash > -1)
            { EventHandler.OnSelectHotbarItem(items[secondaryStash].profile, -1, secondaryItem); }
            secondaryItem = null;
        }
    }

    private void RestoreCachedSecondary()
    {
        //Restore to the cached position
        if (secondaryStash > -1)
        {
            secondaryItem = items[secondaryStash].worldItem;
            EventHandler.OnSelectHotbarItem(items[secondaryStash].profile, secondaryStash, items[secondaryStash].worldItem);
            secondaryItem.Select(secondaryStash);
            DrawWeapons(DrawHolsterType.Secondary);
        }
    }

    /// <summary>
    /// Fires the onequip event trigger and properlly sets the
    /// </summary>
    /// <param name="from"></param>
    /// <param name="to"></param>
    public void SwapHotbarItems(int from, int to)
    {
        if (from == to)         //If these are the same, just leave, stops silly errors.
        {
            return;
        }

        // Tracked indexes are remapped before the list entries move, while 'from' and 'to' still
        // hold their old items.
        MaintainSelectedItemsOnSwap(from, to);

        // An occupied target exchanges places with the source; an empty target only receives the
        // source item, leaving 'from' empty.
        bool slotFullDrop = items[to].profile != null && items[to].worldItem != null;                                   //Needs to handle a swap between items off the hotbar correctly

        EquippedItem swap = items[from];            //Set a refernce of the item we are swapping

        items[from] = new EquippedItem(null, null); //Clear this Equipment slot [Copyvalue->Null]
        if (slotFullDrop)
        {
            // Clears the corrisponding ref
            items[from] = items[to];                //Move new object on to the prior index [Copy value->Copy value]
            items[to] = new EquippedItem(null, null);   //Destory the old proffile [Copy Value->null]

            items[from].worldItem.slot = from;
            EventHandler.OnEquipItem(items[from].profile, from);
        }
        else
        {
            // If the new command didnt get a reference, it uequips said item
            EventHandler.OnUnequip(from);
        }

        items[to] = swap;                           //Set the priorEquipment[from] to the current object and return number of empty space
        // The source slot must hold a world item, since its slot index is written here.
        items[to].worldItem.slot = to;
        EventHandler.OnEquipItem(items[to].profile, to);

    }

    /// <summary>
    /// Function to handle the swapping of items within the inventory as well as the <para>ItemSlot.cs</para> classes copy of its value.
    /// This function is also called when IN the Inventory to SWAP the out of sync visual and sub data refs because of a pointer failure?
    /// </summary>
    /// <param name="item"></param>
    public void UnEquipItem(ItemSlot item)
    {
        // The handling for the no ref
        if (items[item.slotNumber].profile == null || !items[item.slotNumber].worldItem)
        {
            items[item.slotNumber] = new EquippedItem(null, null);
            return;
        }

        //Get refernce to item being dragged off
        EquippedItem equipped = items[item.SlotNumber];

        if (equipped.profile != null)
        {
            if (equipped.worldItem && equipped.worldItem.gameObject.activeSelf)
            {
                equipped.worldItem.Deselect();
            }

            if (equipped.worldItem)
            {
                equipped.worldItem.Unequip();                           //Handles trigger actions and cached events
                // Unequip runs before Destroy so the item can undo its effects while still alive.
                Destroy(equipped.worldItem.gameObject);                 //Destory the attached worldItem 
            }

            items[item.SlotNumber] = new EquippedItem(null, null);      //Destory the refernce as it has been moved
        }
        EventHandler.OnUnequip(item.slotNumber);                    //Updates Hotbar visual
        if (item.slotNumber == primaryStash)
        {
            primaryStash = -1;
        }
        if (item.slotNumber == currentPrimary)
        {
            // The primary reference is cleared along with its index, so nothing keeps pointing at
            // the destroyed object.
            currentPrimary = -1;
            primaryItem = null;
        }

        if (item.slotNumber == secondaryStash)
        {
            secondaryStash = -1;
        }

        if (secondaryItem == null)
        {
            shield = null;
        }
    }
    /// <summary>
    /// This is what gets called in standard item swap usage
    /// </summary>
    /// <param name="slot"></param>
    public void UnEquipItem(int slot)
    {
        // An empty slot is reset and returns early, so no unequip event is raised for it.
        if (items[slot].worldItem == null)
        {
            items[slot] = new EquippedItem(null, null); //Set the profile to null    
            return;
        }

        if (items[slot].worldItem)
        {
            if (items[slot].worldItem.gameObject.activeSelf)
            {
                items[slot].worldItem.Deselect();
            }
            items[slot].worldItem.Unequip();                    //Handles trigger actions and cached events
            Destroy(items[slot].worldItem.gameObject);          //Destory the attached worldItem 
            items[slot] = new EquippedItem(null, null); //Set the profile to null
        }

        if (slot == primaryStash)
        {
            primaryStash = -1;
        }

        // Unlike the ItemSlot overload, this one clears currentPrimary but leaves primaryItem set.
        if (slot == currentPrimary)
        {
            currentPrimary = -1;
        }

        if (slot == secondaryStash)
        {
            secondaryStash = -1;
        }
        EventHandler.OnUnequip(slot);

        if (secondaryItem == null)
        {
            shield = null;
        }
    }

    /// <summary>
    /// function that is called by the huntingbear or player scripts when the hotbar items need to be swapped into play easliy
    /// </summary>
    /// <param name="itemsToDraw"></param>
    public void DrawWeapons(DrawHolsterType itemsToDraw = DrawHolsterType.Both)
    {
        // The drawn flag is set even when nothing is shown, so the animator uses the held items'
        // poses as soon as they appear.
        PlayerInfo.weaponsDrawn = true;

        bool drawPrimaryItems = itemsToDraw == DrawHolsterType.Primary || itemsToDraw == DrawHolsterType.Both;
        if (primaryItem && drawPrimaryItems)
        {
            primaryItem.gameObject.SetActive(true);
        }
        bool drawSecondaryItems = itemsToDraw == DrawHolsterType.Secondary || itemsToDraw == DrawHolsterType.Both;
        if (secondaryItem && drawSecondaryItems)
        {
            secondaryItem.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// function that is called by the hunting bear when the hotbar items need to be swapped into storage easliy
    /// </summary>
    /// <param name="itemsToHolster"></param>
    public void HolsterWeapons(DrawHolsterType itemsToHolster = DrawHolsterType.Both)
    {
        PlayerInfo.weaponsDrawn = false;

        bool hideForPrimaryItems = itemsToHolster == DrawHolsterType.Primary || itemsToHolster == DrawHolsterType.Both;
        if (primaryItem && hideForPrimaryItems)
        {
            primaryItem.gameObject.SetActive(false);
        }
        bool hideForSecondaryItems = itemsToHolster == DrawHolsterType.Secondary || itemsToHolster == DrawHolsterType.Both;
        if (secondaryItem && hideForSecondaryItems)
        {
            secondaryItem.gameObject.SetActive(false);
        }
    }

    #endregion

    #region Debug Methods
    private void PrintAllEquipedProfiles()
    {
    }

    private void PrintAllSpawnedItems()
    {
    }
    #endregion

    //CHECKERS
    #region Special Collisions

    // WATER CHECKS
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Water")
        {
            EnterWater();
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (other.tag == "Water")
        {
            EventHandler.OnPlayerInWater();
            HandleWaterDepth(other);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Water")
        {
            ExitWater();
        }
    }

    /// <summary>
    /// Function to externally add forces to the player and then have control disabled
    /// while all player forces are accumulated using the players motor.
    /// </summary>
    /// <param name="force"></param>
    public void AddExternalForce(Vector3 force, bool add = true, bool unGround = true)
    {
        currentState.AddForce(force, add, unGround);
    }

    private void EnterWater()
    {
    }

    private void HandleWaterDepth(Collider water)
    {
        // Depth is the water surface height above the bottom of the capsule; e.g. a surface at 3
        // and feet at 2.2 gives 0.8.
        PlayerInfo.waterDepth = water.bounds.max.y - motor.Capsule.bounds.min.y;

        // Particles run only while depth exceeds waterParticleDepth; a depth exactly equal leaves
        // their state unchanged.
        if (PlayerInfo.waterDepth > waterParticleDepth && !waterParticles.isPlaying)
        {
            waterParticles.Play();
        }
        else if (PlayerInfo.waterDepth < waterParticleDepth && waterParticles.isPlaying)
        {
            waterParticles.Stop();
        }

        // Particles sit 0.1 above the water volume's top at the player's horizontal position, so
        // they stay on the surface.
        waterParticles.transform.position = new Vector3(transform.position.x, water.bounds.max.y + 0.1f, transform.position.z);
    }

    private void ExitWater()
    {
        waterParticles.Stop();
        PlayerInfo.waterDepth = 0;
    }
    #endregion

    //Getting Hit
    public bool PreHitChecks(ref HitInformation info)
    {
        // Returning false tells the caller not to apply the hit; god mode ignores all hits.
        if (DebugConsole.GodMode)
        {
            return false; }
        // A dodgeable hit during a roll applies only when the roll is outside its invincibility
        // frames.
        if (info.dodge && currentState.state == States.Rolling)
        {
            return !PlayerInfo.inIFrames;
        }

        blockedHit = false;

        // The angle between the player's facing and the reversed hit direction; 0 means hit from
        // straight ahead.
        float hitAngle = Vector3.Angle(-info.RawHitDirection, transform.forward);

        // Blocking and parrying read the shield without a null check, so those states need a
        // shield assigned.
        if (currentState.state == States.Blocking)
        {
            // A block covers half the shield angle on each side; with blockAngle 120, hits within
            // 60 degrees of facing are blocked.
            if (info.block && hitAngle < shield.blockAngle / 2)
            {
                PlayerInfo.blockStart = Time.time;
                blockedHit = true;
                shield.AbsorbDamage(ref info, true);
            }
        }
        else if (currentState.state == States.Parry && PlayerInfo.parryFrames)
        {
            if (info.parry && hitAngle < shield.blockAngle / 2)
            {
                // A parry zeroes the damage, returns the parry to the attacker as the player's own
                // hit, and returns false so the hit is not applied.
                info.DMG = 0;
                PlayerInfo.activeShield.parryDamage.owner = gameObject;
                EventHandler.OnValidateHit(info.owner,
                    PlayerInfo.activeShield.parryDamage,
                    PlayerInfo.activeShield.Parry);
                return false;
            }
        }
        else if (shield)
        {
            shield.AbsorbDamage(ref info, false);
        }
        return true;
    }

    public void Hit(HitInformation info)
    {
        if (PlayerInfo.playerState == States.Dead || PlayerInfo.invulnerable)
        {
            return;
        }

        PlayerInfo.currentHit = info;

        // An attack is not interrupted by a hit unless the hit forces recoil; damage numbers and
        // stats still update.
        if (currentState.state != States.Attack || info.forceRecoil)
        {
            PlayerInfo.nextMinorHit = Time.time + PlayerInfo.minorHitInvincibility;
            Vector2 point = Random.insideUnitCircle;

            animator.SetBool("AttackBlocked", blockedHit);
            animator.SetFloat("X Hit Dir", point.x);
            animator.SetFloat("Y Hit Dir", point.y);

            // A blocked hit plays its animation without entering the hit state.
            if (!blockedHit)
            {
                ChangeState(States.Hit);
            }

        }

        EventHandler.OnHPChange(health.maxHP, health.HP);
        Hotbar.instance.AnimateHealthLoss(); //hack should probably not have a global object refernce

        CheckStatDmg(info);
    }

    //Game Over State
    public void Die(HitInformation info = null)
    {
        if (PlayerInfo.playerState == States.Dead || PlayerInfo.invulnerable)
            return;

        EventHandler.OnHPChange(health.maxHP, health.HP);
        ChangeState(States.Dead);
        statusEffectProcessor.OnDeath();
        // The processor stays off until LoadData turns it back on, so effects do not tick during
        // death.
        statusEffectProcessor.enabled = false; // i dont want the player to retain their status effects upon respawning

        CheckStatDmg(info);
    }

    private void CheckStatDmg(HitInformation info) {
        // Deaths without hit information, such as falling into the abyss, record no damage stats.
        if (info == null)
            return;
        //Track all damage done
        EventHandler.OnAddStat("Hit Damage", (int)info.DMG);
        if (info.dmgSource == "Bee")
        {
            EventHandler.OnAddStat("Bee Damage", (int)info.DMG);
            // HP is read after the hit, so a killing blow also counts as a death by that source.
            if (health.HP <= 0)
            {
                EventHandler.OnAddStat("Killed by Bees", 1);
            }
        }
        if (info.dmgSource == "Tree")
        {
            EventHandler.OnAddStat("Tree Damage", (int)info.DMG);
            if (health.HP <= 0)
            {
                EventHandler.OnAddStat("Killed by Trees", 1);
            }
        }
    }

    /// <summary>
    /// This method was written in response to a requirement for loading a savefile correclty when the player dies and calls loadcave or loadlatestsave,
    /// made sense to overhaul the logic into an event based one, that check the cause of the subcribiters being called
    /// </summary>
    private void SaveData()
    {
        // outputting saves logs trace for targeted debuggin
        string log = "";
        // The log text names the last step started, so an exception reports which part of the save
        // failed.
        try
        {
            log = "Making new save data";
            PlayerData dataToSave = new PlayerData();

            log = "Saving health/hunger";
            dataToSave.health = health.HP;
            dataToSave.hunger = hunger;

            log = "Saving backpack level";
            dataToSave.backPackLvl = backPackLvl;

            log = "Saving position";
            // Save transfrom position instead if player is grounded, otherwise use last ground position. If starting a new game, ignore.
            if (isGrounded || SaveManager.loadMask == SaveLoadMask.NEW_GAME_LOAD)
            {
                dataToSave.posX = transform.position.x;
                dataToSave.posY = transform.position.y;
                dataToSave.posZ = transform.position.z;
            }
            else
            {
                dataToSave.posX = PlayerInfo.lastStableGroundPosition.x;
                dataToSave.posY = PlayerInfo.lastStableGroundPosition.y;
                dataToSave.posZ = PlayerInfo.lastStableGroundPosition.z;
            }

            log = "Saving current, secondary and backup equipped slots";
            dataToSave.primary = currentPrimary;
            dataToSave.secondary = secondaryStash;
            dataToSave.backPackItem = backPackIndex;

            log = "Saving equipments and stacks";
            // Sets equipments and the amount of stacks made in all hotbar slots.
            dataToSave.equipment = new Dictionary<int, string>();
            dataToSave.stacks = new Dictionary<int, int>();
            for (int i = 0; i < items.Count; i++)
            {
                // Only slots with both a profile and a world item are saved, so empty slots are
                // absent from the dictionaries rather than stored as null.
                if (items[i].profile != null && items[i].worldItem != null)
                {
                    dataToSave.equipment.Add(i, items[i].profile.ToString());
                    dataToSave.stacks.Add(i, items[i].worldItem.curStack);
                }
            }

            log = "Saving clothing";
            dataToSave.equipedIndexes = clothing.equippedCosmetics;

            log = "Saving resources";
            foreach (Cost c in playerRecources.resources)
            {
                // Resource names are keys, so two resources with one name keep the later amount.
                if (dataToSave.resources.ContainsKey(c.resource.name))
                {
                    dataToSave.resources[c.resource.name] = c.amount;
                }
                else
                {
                    dataToSave.resources.Add(c.resource.name, c.amount);
                }
            }

            // Data is published only after every step succeeded, so a failed save leaves the
            // previous player data in place.
            SaveManager.playerData = dataToSave;
        }
        catch (System.Exception e)   
        {
            Debug.LogFormat("PLAYER SAVE ERROR {0} : {1}",log , e);
            throw e;
        }
    }

    static public Vector3 LevelSpawnPos = Vector3.zero;

    private void LoadData()
    {

        //Always, ensure no negitive buffs are left
        PlayerInfo.waterDepth = 0;

        if (SaveManager.playerData == null)
        {
            return;
        }

        if ((SaveManager.loadMask & SaveLoadMask.PlayerPos) != 0)
        {
            Vector3 position = new Vector3(SaveManager.playerData.posX, SaveManager.playerData.posY, SaveManager.playerData.posZ);
            // A saved origin is treated as "no position" and the player stays where the scene
            // placed them.
            if (position != Vector3.zero)
            {
                // is the loading position in a reachable state, might cause wierd behaviour
                RaycastHit hit;
                // The saved point is used only if ground lies within 50 units below a point one
                // unit above it.
                if (Physics.Raycast(position + Vector3.up, Vector3.down, out hit, 50, LayerMask.GetMask("Terrain", "Ground", "Default"), QueryTriggerInteraction.Ignore))
                {
                    motor.SetPosition(new Vector3(SaveManager.playerData.posX, SaveManager.playerData.posY, SaveManager.playerData.posZ));
                }
                else
                {
                    Debug.LogWarning("No ground collision found below player. Spawning at scene position.", gameObject);
                }
            }
            else
            {
                Debug.LogWarning("Player position saved in file as (0,0,0). Spawning at scene position.", gameObject);
            }
        }
        else // use scene pos
        {
            // Without the position flag the player returns to the scene spawn captured in Awake.
            motor.SetPosition(LevelSpawnPos);
        }
        //Give the player cosmetics
        if ((SaveManager.loadMask & SaveLoadMask.PlayerClothes) != 0)
        {
            for (int i = 0; i < SaveManager.activeSave.playerData.equipedIndexes.Length; i++)
            {
                // The array index is the cosmetic type; each entry holds style then skin.
                CosmeticType type = (CosmeticType)i;
                (int, int) equip = SaveManager.activeSave.playerData.equipedIndexes[i];
                clothing.SetStyle(type, equip.Item1);
                clothing.SetSkin(type, equip.Item2);
            }
        }

        if ((SaveManager.loadMask & SaveLoadMask.PlayerInventory) != 0)
        {
            //Sets the starting amounts of the inventory.
            foreach (Cost c in playerRecources.resources)
            {
                if (SaveManager.playerData.resources.ContainsKey(c.resource.name))
                {
                    // Resources missing from the save are set to 0, so nothing from the previous
                    // session carries over.
                    c.amount = SaveManager.playerData.resources[c.resource.name];
                }
                else
                {
                    c.amount = 0;
                }
            }
            Player_ResourceManager.Instance.SetResourceUI();
        }

        if ((SaveManager.loadMask & SaveLoadMask.PlayerHealth) != 0)
        {
            //Set global state for HP when reloading save.
            if (SaveManager.loadMask == SaveLoadMask.DEATH_RELOAD_CAVE || SaveManager.loadMask == SaveLoadMask.DEATH_RELOAD)
            {
                health.SetHP(health.maxHP);
            }
            else
            {
                health.SetHP(SaveManager.playerData.health);
            }
            hunger = SaveManager.playerData.hunger;
            Hotbar.instance.AnimateBars();
            EventHandler.OnHPChange(health.maxHP, health.HP);
        }

        // Loading always returns a living player to the ground state, which also leaves death or
        // camera states.
        if (currentState != null)
        {
            ChangeState(States.Grounded);
        }

        if (SaveManager.loadMask == SaveLoadMask.NEW_GAME_LOAD) // load level "new game"
        {
            backPackLvl = 0;
        }

        if ((SaveManager.loadMask & SaveLoadMask.PlayerEquipment) != 0)
        {
            // Loaded equipment replaces the start items, so Start must not equip them again.
            findStartItems = false;

            // Every slot is cleared first so old world items are destroyed before saved ones
            // spawn.
            for (int i = 0; i < items.Count; i++)
            {
                UnEquipItem(i);
            }
            // The saved backpack sizes the hotbar, so every saved slot has its place.
            backPackLvl = SaveManager.playerData.backPackLvl;
            SetBackPack();

            //Start Items Being added to slots
            for (int i = 0; i < items.Count; i++)
            {
                //Add items
                if (SaveManager.playerData.equipment.ContainsKey(i))
                {//if there is something in the hotbar at the index

                    string w = SaveManager.playerData.equipment[i]; //get the string ref name.
                    ItemProfile WI = DataBase_Manager.WeaponDB.GetItemByName(w);
                    if (WI != null)
                    {
                        // Weapons are looked up first; a name found there never reaches the food
                        // lookup.
                        EquipItem(WI, false, i);
                        continue; //Allow for object weapons...
                    }

                    ItemProfile FI = DataBase_Manager.ConsumablesDataBase.GetFoodByName(w); //Similar for food
                    if (FI != null)
                    {
                        // Saved stacks are restored without taking resources again, since they
                        // were counted when the stack was first made.
                        items[i] = new EquippedItem(FI, items[i].worldItem);
                        SpawnAndPositionItem(FI, i);       //Spawns the correct item and positions it
                        items[i].worldItem.SetStack(i, SaveManager.playerData.stacks[i], true, true, true);
                        EventHandler.OnEquipItem(FI, i);    //event handler for updating item count
                    }
                }
            }

            currentPrimary = SaveManager.playerData.primary;        //Sets the current primary and seconday stash items,
            secondaryStash = SaveManager.playerData.secondary;
            backPackIndex = SaveManager.playerData.backPackItem;
            // Only one selection runs: the saved primary wins, and a saved secondary is picked
            // only when there was no primary.
            if (currentPrimary > -1)                                //Select primary then secondary
            {
                SelectPrimary(currentPrimary);
            }
            else if (secondaryStash > -1)
            {
                SelectSecondary(secondaryStash);
            }
        }

        if (SaveManager.activeSave.firstTimeLoad)
        {
            SaveManager.activeSave.firstTimeLoad = false;
        }

        statusEffectProcessor.enabled = true; // enabling the status effect processor in case it was disabled after death
    }

    public float movementSpeedMultiplier
    {
        get { return PlayerInfo.movementSpeedMultiplier; }
    }

    /// <summary>
    /// Adds a status effect to player to modify movement speed
    /// </summary>
    public void AddMovementSpeedEffect(Flow.StatusEffects.MovementSpeedEffect effect)
    {
        PlayerInfo.AddMovementSpeedEffect(effect);
    }

    public void RemoveMovementSpeedEffect(Flow.StatusEffects.MovementSpeedEffect effect)
    {
        PlayerInfo.RemoveMovementSpeedEffect(effect);
    }

    public float attackSpeedMultiplier
    {
        get { return PlayerInfo.attackSpeedMultiplier; }
    }

    /// <summary>
    /// Adds a status effect to player to modify attack speed
    /// </summary>
    public void AddAttackSpeedEffect(Flow.StatusEffects.AttackSpeedEffect effect)
    {
        PlayerInfo.AddAttackSpeedEffect(effect);
    }

    public void RemoveAttackSpeedEffect(Flow.StatusEffects.AttackSpeedEffect effect)
    {
        PlayerInfo.RemoveAttackSpeedEffect(effect);
    }

    public float damageMultiplier
    {
        get { return PlayerInfo.damageMultiplier; }
    }

    /// <summary>
    /// Adds a status effect to player to modify damage
    /// </summary>
    public void AddDamageEffect(Flow.StatusEffects.DamageEffect effect)
    {
        PlayerInfo.AddDamageEffect(effect);
    }

    public void RemoveDamageEffect(Flow.StatusEffects.DamageEffect effect)
    {
        PlayerInfo.RemoveDamageEffect(effect);
    }

    /// <summary>
    /// Adds a status effect to player to freeze movement
    /// </summary>
    public void AddFreezeEffect(Flow.StatusEffects.FreezeEffect effect)
    {
        bool currentFrozen = PlayerInfo.isFrozen;
        PlayerInfo.AddFreezeEffect(effect);
        // Animation and movement input stop only on the change from not frozen to frozen, so
        // stacked freeze effects don't reset anything twice.
        if(!currentFrozen && PlayerInfo.isFrozen){
            animator.speed = 0;
            PlayerInfo.inputDir = Vector3.zero;
        }
    }

    public void RemoveFreezeEffect(Flow.StatusEffects.FreezeEffect effect)
    {
        bool currentFrozen = PlayerInfo.isFrozen;
        PlayerInfo.RemoveFreezeEffect(effect);
        // Animation resumes only when the last freeze effect is removed.
        if (currentFrozen && !PlayerInfo.isFrozen){
            animator.speed = 1;
        }
    }

    /// <summary>
    /// Adds a status effect to player to increase critical hit multiplier
    /// </summary>
    public void AddCriticalHitMultiplierEffect(Flow.StatusEffects.CriticalHitMultiplierEffect effect)
    {
        PlayerInfo.AddCriticalHitMultiplierEffect(effect);
    }

    public void RemoveCriticalHitMultiplierEffect(Flow.StatusEffects.CriticalHitMultiplierEffect effect)
    {
        PlayerInfo.RemoveCriticalHitMultiplierEffect(effect);
    }
}
