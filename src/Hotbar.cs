/*
 * Runs the player's on-screen hotbar: the health and hunger bars, the item slots, the ability and
 * roll cooldown icons, a slot selector and an item popup. One static instance is kept. It
 * subscribes to EventHandler events while enabled, and each handler addresses slots by index, so
 * slot numbers from events must lie within itemSlots. Every frame, Update animates the bars toward
 * the player's current HP and hunger fractions and ticks the cooldowns while the player is not
 * dead. SelectItem tracks which slots hold the primary, secondary and backpack items in three
 * indices, where -1 means none.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(AudioSource))]
public class Hotbar : MonoBehaviour, ISlotHandler
{
    public static Hotbar instance;

    /// <summary>
    /// The trailing bars move by this many fill units per second, and fill runs from 0 to 1.
    /// </summary>
    public float fillSpeed;
    /// <summary>
    /// This is the maximum change per second of each RGB channel of the trailing health bar's
    /// color.
    /// </summary>
    public float colorChange;

    [Space()]
    public Image healthBarLerp;             //Controlls the pale yellow slowly trickling down that follows quick changes in health
    public Image healthBarInstant;          //Controlls the hp bar that changes quickly when hp changes
    public Image overHealBarLerp;
    public Image overHealBarInstant;
    private float hpTarget = 1f;
    [Space()]
    public Gradient colorOverHP;            //Defines the color wheel that the bar moves towards
    public AnimationCurve pulseRate;
    [Space()]
    public TextMeshProUGUI healthHoverText;
    public TextMeshProUGUI overhealHoverText;
    public Animator healthAnim;

    public Color hpColor;
    private float overHealTarget;


    /// <summary>
    /// SetupItemSlots in Awake replaces this array with every ItemSlot under slotHolder, so the
    /// initial size is not kept.
    /// </summary>
    public ItemSlot[] itemSlots = new ItemSlot[5];

    public AbilitySlot[] abilitySlots = new AbilitySlot[3];
    public AbilitySlot roll;
    public AbilitySlot secondaryAbility;
    public GameObject slotHolder;
    public float moveTime = 0.25f;

    public int selectedSlot;
    public bool useHotbarSelector;
    public bool snapToSelection;
    public Image selector;

    public GameObject torchSelectionGlow;

    [Header("Sounds")]
    public AudioClip defaultEquip;
    public AudioClip defaultUnequip;

    /// <summary>
    /// This is the hotbar slot index of the selected primary item, where -1 means none; secondary
    /// and backPack follow the same rule.
    /// </summary>
    public int primary = -1;
    public int secondary = -1;
    public int backPack = -1;

    [Header("Components")]
    [SerializeField] private AudioSource AS;
    public ItemPopupMenu popupMenu;
    public HealthFX healthFX;
    public bool useSlotNumbers;
    public bool useStackAmount;
    public AcceptedItemTypes types;
    
    //HP bar fill amounts
    private float hpFill => (float)(Singleton<Player>.Instance.health.HP / Singleton<Player>.Instance.health.maxHP); //For the hp bar
    private float hungerFill => (float)(Singleton<Player>.Instance.hunger / Singleton<Player>.Instance.maxHunger); //For the hunger bar
    private float setHealthHP; //for the hpBarInstant to mmediately change and guard against overheal inconsistinces

    public bool UseSlotNumbers => useSlotNumbers;

    public bool UseStackAmount => useStackAmount;
    public SlotSource Source => SlotSource.Hotbar;
    public AcceptedItemTypes AcceptedItems => AcceptedItemTypes.All;

    /// <summary>
    /// This registers once at SubsystemRegistration, before any scene loads, so the static handler
    /// exists before any Hotbar awakes. It forwards to the current instance if there is one.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    private static void Initialise()
    {
        SceneManager.sceneLoaded += SceneManager_sceneLoaded;
    }

    static void SceneManager_sceneLoaded(Scene arg0, LoadSceneMode arg1)
    {
        if (instance)
        {
            instance.LevelWasLoaded();
        }
    }

    void Awake()
    {
        AS = GetComponent<AudioSource>();
        // A spatial blend of 0 plays the default equip sound in 2D, independent of the listener's
        // position.
        AS.spatialBlend = 0f;

        popupMenu.gameObject.SetActive(false);

        SetupItemSlots();
        roll.SetCoolDown(-1f);

        #region Singleton
        // Destroy takes effect at the end of the frame, so the rest of Awake still runs on a
        // duplicate.
        if (instance == null)
        {
            instance = this;
        }
        else if (instance.gameObject != gameObject)
        {
            Destroy(gameObject);
        }
        #endregion

        //Make all the series of ability icons inactive
        foreach (AbilitySlot a in abilitySlots)
        {
            if (a.gameObject.activeSelf)
            {
                a.gameObject.SetActive(false);
            }
        }

    }

    void LevelWasLoaded()
    {
        AnimateBars();
    }

    void OnEnable()
    {
        EventHandler.EquipItem += EquipItem;
        EventHandler.SelectHotbarItem += SelectItem;
        EventHandler.CoolDown += SetAttackCoolDown;
        EventHandler.RollCoolDown += SetRollCooldown;
        EventHandler.Unequip += UnequipItem;
        EventHandler.HPChange += SetHealth;
        EventHandler.ItemStackUpdate += OnItemStackUpdate;
        EventHandler.DeselectHotbarItem += DeselectItem;
        EventHandler.SecondaryAbility += SetSecondaryAbility;
        EventHandler.SecondaryAbilityFill += SetSecondaryCoolDown;
        EventHandler.BackpackUpgraded += OnBackpackUpgraded;
    }

    void OnDisable()
    {
        EventHandler.EquipItem -= EquipItem;
        EventHandler.SelectHotbarItem -= SelectItem;
        EventHandler.CoolDown -= SetAttackCoolDown;
        EventHandler.RollCoolDown -= SetRollCooldown;
        EventHandler.Unequip -= UnequipItem;
        EventHandler.HPChange -= SetHealth;
        EventHandler.ItemStackUpdate -= OnItemStackUpdate;
        EventHandler.DeselectHotbarItem -= DeselectItem;
        EventHandler.SecondaryAbility -= SetSecondaryAbility;
        EventHandler.SecondaryAbilityFill -= SetSecondaryCoolDown;
        EventHandler.BackpackUpgraded -= OnBackpackUpgraded;
    }

    //Additional setup for item slots. Must be called when Slot Holder is active
    public void SetupItemSlots()
    {
        // The true argument includes inactive children, so hidden slots are gathered and numbered
        // too, in hierarchy order.
        itemSlots = slotHolder.GetComponentsInChildren<ItemSlot>(true);

        for (int i = 0; i < itemSlots.Length; i++)
        {
            itemSlots[i].handler = this;
            itemSlots[i].slotNumber = i;
            // Displayed numbers start at 1, while slotNumber is zero-based.
            itemSlots[i].SetSlotNumber(i + 1);
            itemSlots[i].DisplaySlotNumber(useSlotNumbers);
            itemSlots[i].ClearItem();
        }
    }

    void Update()
    {

        AnimateBars();
    
        // The bars keep animating after death, and only the cooldown updates stop.
        if(Singleton<Player>.Instance.currentState.state != States.Dead)
        { 
            UpdateAllCoolDowns();
        }

    }

    public void AnimateHealthLoss()
    {
        healthAnim.SetTrigger("Hit");
    }

    void SetHealth(float max, float current)
    {
        // InverseLerp clamps to the range 0 to 1, so max 100 and current 25 give 0.25.
        setHealthHP = Mathf.InverseLerp(0f, max, current);
        hpTarget = setHealthHP;
        hpColor = colorOverHP.Evaluate(setHealthHP);
        // AnimateBars resets the instant bar from the player's HP every frame, so these values
        // last only until the next Update.
        healthBarInstant.fillAmount = hpTarget;
        healthBarInstant.color = hpColor;

        SetHoverText();
    }

    public void SetHoverText()
    {
        healthHoverText.text = ((int)Singleton<Player>.Instance.health.HP).ToString();
        // The second hover text shows hunger, matching the overheal bars, which AnimateBars also
        // drives from hunger.
        overhealHoverText.text = ((int)Singleton<Player>.Instance.hunger).ToString();
    }

    public void AnimateBars()
    {

        // The instant bars jump to the current fraction, while the trailing bars move by at most
        // fillSpeed per second. With fillSpeed 0.5, a drop from 1 to 0.4 takes about 1.2 seconds
        // to catch up.
        healthBarInstant.color = colorOverHP.Evaluate(hpFill);
        healthBarInstant.fillAmount = hpFill;
        healthBarLerp.fillAmount = Mathf.MoveTowards(healthBarLerp.fillAmount, hpFill, fillSpeed * Time.deltaTime);
        healthBarLerp.color = MoveColorTowards(colorOverHP.Evaluate(hpFill));

        overHealBarInstant.fillAmount = hungerFill;
        overHealBarLerp.fillAmount = Mathf.MoveTowards(overHealBarLerp.fillAmount, hungerFill, fillSpeed * Time.deltaTime);
    }

    Color MoveColorTowards(Color target)
    {
        float step = colorChange * Time.deltaTime;
        float r = Mathf.MoveTowards(healthBarLerp.color.r, target.r, step);
        float g = Mathf.MoveTowards(healthBarLerp.color.g, target.g, step);
        float b = Mathf.MoveTowards(healthBarLerp.color.b, target.b, step);
        // Alpha is always 0.5, whatever the gradient's alpha is.
        return new Color(r,g,b,.5f);
    }
    void OnBackpackUpgraded()
    {
        for (int index = 0; index < itemSlots.Length; ++index)
        {
            // Slots at or beyond the backpack's hotbarSlots count are hidden, so with 3 of 5
            // slots, indices 3 and 4 are deactivated.
            itemSlots[index].gameObject.SetActive(index < PlayerInfo.backPack.hotbarSlots);
        }
    }
    public void EquipItem(ItemProfile item, int slot)
    {
        // The slot argument indexes itemSlots directly, so it must lie within the array's length.
        itemSlots[slot].SetItem(item);
    }

    public void UnequipItem(int slot)
    {
        itemSlots[slot].ClearItem();
    }

    public void SelectItem(ItemProfile item, int slot, Equipable worldItem = null)
    {
        //Debuging
        if (item == null && worldItem == null) { return; }
        // If only one of item and worldItem is missing, the case is logged and handling continues;
        // if both are missing, the method returns above.
        if (item != null && worldItem == null) { Debug.LogFormat("ItemProfile {0} exists, The Equipable does not", item.name); }
        if (item == null && worldItem != null) { Debug.LogFormat("ItemProfile is null, Equipable {0} exists", worldItem.name); }

        if (item)
        {
            if (item.Item.activationSource == ActivationType.Primary)
            {
                // A new primary first deselects the previous primary slot, which can hide the
                // ability icons before they are set again.
                if (primary > -1)
                {
                    DeselectItem(primary);
                }
                    primary = slot;
                                 
                SetAbilityIcons(item);

                if (worldItem != null)
                {
                    // Without a world item, the ability slots keep their previous timers.
                    SetAbilityTimes(worldItem);
                }
                itemSlots[slot].ActivateIcon(true);
                itemSlots[slot].DisplayStackCount(false);
            }
            else if (item.Item.activationSource == ActivationType.Secondary)
            {
                // A slot of -1 clears the current secondary: its icon and stack count are hidden
                // and the index becomes -1.
                if(slot == -1 && secondary > -1)
                {
                 itemSlots[secondary].ActivateIcon(false);
                 itemSlots[secondary].DisplayStackCount(false);
                    secondary = slot;
                    return;
                }
                // With no current secondary, -1 does nothing.
                if (slot == -1)
                {
                    return;
                }
                secondary = slot;
                itemSlots[slot].ActivateIcon(true);
                itemSlots[slot].DisplayStackCount(false);
            }
            else if (item.Item.activationSource == ActivationType.UseOnSelect )
            {
            }
            else if (item.Item.activationSource == ActivationType.Backpack)
            {

                // Backpack items follow the same -1 clearing rule as secondary items.
                if (slot == -1 && backPack > -1)
                {
                    itemSlots[backPack].ActivateIcon(false);
                    itemSlots[backPack].DisplayStackCount(false);
                    backPack = slot;
                    return;
                }
                if (slot == -1)
                {
                    return;
                }
                backPack = slot;
                itemSlots[slot].ActivateIcon(true);
                itemSlots[slot].DisplayStackCount(false);
            }

            // Player item i is drawn in hotbar slot i. Each slot's fill is set from its world
            // item's SecondaryCoolDown, or to 0 when there is none.
            for (int i = 0; i < Singleton<Player>.Instance.items.Count; i++)
            {
                ItemProfile itemp = Singleton<Player>.Instance.items[i].profile;
                Equipable world = Singleton<Player>.Instance.items[i].worldItem;
                if(itemp != null && world != null)
                {
                    itemSlots[i].SetFillAmounts(world.SecondaryCoolDown, true);
                }
                else
                {
                    itemSlots[i].SetFillAmounts(0f, true);
                }
            }

            // This is reached for every activation type that did not return early.
            PlayEquipSounds(item);
        }
    }

    void OnItemStackUpdate(int slot, int current, SlotSource source)
    {
        // Updates for other slot sources are ignored.
        if(Source != source) return;

        // The stack count is hidden when it is zero or less.
        itemSlots[slot].DisplayStackCount(current > 0);
        itemSlots[slot].SetStackCount(current);
    }

    void SetAbilityIcons(ItemProfile item)
    {
        //Make all the series of ability icons inactive
        foreach (AbilitySlot a in abilitySlots)
        {
            if (a.gameObject.activeSelf)
            {
                a.gameObject.SetActive(false);
            }
        }

        // Icons fill the ability slots in order, so an item must not return more icons than
        // abilitySlots holds.
        Sprite[] icons = item.Item.GetAbilityIcons();

        //Some Abilities don't have a series of icons to represnet what attacks they have. Return.
        if (icons == null) { return; }
              
        for (int i = 0; i < icons.Length; i++)
        {
            abilitySlots[i].gameObject.SetActive(true);
            abilitySlots[i].SetIcon(icons[i], item.itemSet);
        }
    }

    public void DeactivateAbilityIcons()
    {
        //Make all the series of ability icons inactive
        foreach (AbilitySlot a in abilitySlots)
        {
            if (a.gameObject.activeSelf)
            {
                a.gameObject.SetActive(false);
            }
        }
    }

    void SetSecondaryAbility(bool state, ItemProfile profile, int i)
    {
        secondaryAbility.gameObject.SetActive(state);
        // Only the profile's first ability icon is used, so profile must be non-null with at least
        // one icon, even when state is false.
        secondaryAbility.SetIcon(profile.Item.GetAbilityIcons()[0], profile.itemSet);

        // An index of -1 skips the item slot's centre fill.
        if (i > -1)
            itemSlots[i].centreFillable.gameObject.SetActive(state);
    }

    void SetSecondaryCoolDown(float fill)
    {
        secondaryAbility.coolDownFill.fillAmount = fill;
    }

    void SetAbilityTimes(Equipable item)
    {
        //Make all the cooldown UI timers inactive
        foreach (AbilitySlot i in abilitySlots)
        {
            // All timers are zeroed first, so slots beyond the item's list of times stay at zero.
            i.SetCoolDown(0f, 0f);

        }

        Vector2[] times = item.GetAbilityTimes();

        //Some Abilities don't have a series of icons to represnet what attacks they have. Return.
        if (times == null) { return; }

        //iterate over all of the cooldowns provided. Assign as many ability times to ability slots that exist in the item attacks 
        for (int i = 0; i < times.Length; i++)
        {
            // Each Vector2 supplies both SetCoolDown arguments, x then y.
            abilitySlots[i].SetCoolDown(times[i].x, times[i].y);
        }

    }

    void SetRollCooldown(float duration)
    {
        roll.SetCoolDown(duration);
    }

    void SetAttackCoolDown(AttackType atk, float duration)
    {

        // Basic attacks have no cooldown icon. Other attack types index abilitySlots by their
        // enum's integer value.
        if (atk == AttackType.Basic)
        {
            return;
        }

        abilitySlots[(int)atk].SetCoolDown(duration);
    }

    public void UpdateAllCoolDowns()
    {

        for (int i = 0; i < abilitySlots.Length; i++)
        {
            abilitySlots[i].UpdateCoolDowns();
        }

        roll.UpdateCoolDowns();

        //Hotbar
        for (int i = 0; i < Singleton<Player>.Instance.items.Count; i++)
        {
            // Slots whose player item has no profile are left unchanged.
            if (Singleton<Player>.Instance.items[i].profile != null)
            {
                ItemProfile itemp = Singleton<Player>.Instance.items[i].profile;
                Equipable world = Singleton<Player>.Instance.items[i].worldItem;
                if (itemp != null && world != null)
                {
                    itemSlots[i].SetFillAmounts(world.SecondaryCoolDown, false);
                }
                else
                {
                    itemSlots[i].SetFillAmounts(0f, false);
                }
            }
        }
    }

    public void DeselectItem(int slot)
    {

        itemSlots[slot].ActivateIcon(false);

        // Ability icons are hidden only when the slot's world item exists, is primary-activated
        // and has an active object.
        if (Singleton<Player>.Instance.items[slot].worldItem && Singleton<Player>.Instance.items[slot].worldItem.activationSource == ActivationType.Primary && Singleton<Player>.Instance.items[slot].worldItem.gameObject.activeSelf)
        {
                foreach (AbilitySlot a in abilitySlots)
                {
                    a.gameObject.SetActive(false);
                }
        }
    }

    public void ElementClicked(ItemSlot slot)
    {
    }

    void PlayEquipSounds(ItemProfile item)
    {
        // Equip sounds are muted during the first second after a level load.
        if (Time.timeSinceLevelLoad <= 1f) { return; }

        if (item.equipSound != Stem.ID.None)
        {
            Stem.SoundManager.Play(item.equipSound);
        }
        else
        {
            AS.PlayOneShot(defaultEquip);
        }
    }

    public void EnableHotbarSelector(bool enable)
    {
        selector.gameObject.SetActive(enable);
    }

    public void MoveSelector(int direction)
    {
        if (direction == 0) { return; }
        direction = (direction > 0) ? 1 : -1;
        
        // Direction is reduced to one step either way and wraps, so from slot 0 with -1 and 5
        // hotbar slots, Repeat gives 4.
        selectedSlot = (int)Mathf.Repeat(selectedSlot + direction, PlayerInfo.backPack.hotbarSlots);


        int index = 1;
        // Empty slots are skipped, and each slot is checked at most once. With 5 slots all empty,
        // the loop stops after 4 more steps, back on the starting slot.
        while (itemSlots[selectedSlot].item == null)
        {
            if (index == PlayerInfo.backPack.hotbarSlots)
                break;

            selectedSlot = (int)Mathf.Repeat(selectedSlot + direction, PlayerInfo.backPack.hotbarSlots);
            index++;
        }

        SetSelector(selectedSlot);
    }

    public void SetSelector(int slot)
    {
        // Wrapping lets callers pass any integer, so -1 becomes the last active hotbar slot.
        selectedSlot = (int)Mathf.Repeat(slot, PlayerInfo.backPack.hotbarSlots);
        // The selector snaps to the selected slot's border position.
        selector.rectTransform.position = itemSlots[selectedSlot].boarder.rectTransform.position;
    }

    public void SelectItemUnderSelector()
    {
    }

    public void SetPopup(ItemProfile item, Vector3 t)
    {
        popupMenu.SetupHoverUI(item);
        popupMenu.gameObject.SetActive(true);
        // The popup's parent is moved to t, not the popup itself.
        popupMenu.transform.parent.position = t;
    }

    public void DisablePopup()
    {
        popupMenu.gameObject.SetActive(false);
    }

}
