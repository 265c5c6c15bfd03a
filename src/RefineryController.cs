/*
 * Runs one refinery. The player loads input resources from their stock, and gasoline refineries
 * also take fuel. While lit, Update drains fuel and counts down per-input timers, turning each
 * consumed stack into output that the player collects. The power source sets the burn rate:
 * gasoline uses the selected fuel slot's burnSpeed and goes out when that fuel is spent, while
 * wind and water use a fixed AutoFuel rate and light themselves when a resource is added.
 * inputs[i] feeds outputs[i], and UpdateInputsAndOutputs derives each output's resource and yield
 * from the chosen input resource. State is saved into SaveManager.refineries keyed by world
 * position through static save and load events. On load, RestoreData rebuilds every slot and
 * DetermineExpenditureBetweenScenes applies the time spent in another scene.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Stem;
using DG.Tweening;
public class RefineryController : MonoBehaviour
{
    /// <summary>
    /// Selects the burn model: Gasoline draws from fuels[activeFuel], while Water and Wind use the
    /// burnSpeed of waterFuel or windFuel and consume no fuel.
    /// </summary>
    public PowerSource fuelType;
    /// <summary>
    /// Fuel slots, used only with Gasoline; activeFuel indexes into this array.
    /// </summary>
    public Fuel[] fuels;
    public AutoFuel windFuel;
    public AutoFuel waterFuel;
    /// <summary>
    /// Input slots, paired by index with outputs, so outputs needs at least as many entries as
    /// inputs.
    /// </summary>
    public Fuel[] inputs;
    public Output[] outputs;
    /// <summary>
    /// Count of inputs currently marked burning, used as a divisor so the burn rate is shared
    /// across them. Example: burnSpeed 1 with two burning inputs drains each timer by 0.5 per
    /// second.
    /// </summary>
    int resourcesBurning;

    /// <summary>
    /// Only this flag gates Update. LightRefinery does not set it, so callers set it before or
    /// after lighting.
    /// </summary>
    [HideInInspector]public bool lit;
    [HideInInspector] public int activeFuel;
    
    public GameObject uiParent;
    public Button lightButton;
    public TextMeshProUGUI lightButtonText;
    public GameObject[] litObjects;
    public ParticleSystem litParticle;
    public ParticleSystem extinguishParticle;
    public Animator[] anims;
    public AudioSource idleAudio;
    public AudioSource activeAudio;
    [SoundID] public ID increase;
    [SoundID] public ID decrease;
    [SoundID] public ID stop;
    [SoundID] public ID extinguish;
    [SoundID] public ID open;
    public GameObject slideOutPanel;
    public Transform slideOutGridParent;
    public ResourceButton resourceButtonPrefab;
    public GameObject slideOutPanelToggleButtonOpenGlyph;
    public GameObject slideOutPanelToggleButtonCloseGlyph;
    public Sprite noSelectedResourceSprite;

    /// <summary>
    /// Cached in Start from the singleton and used by AddResource and AddFuel for the stock and
    /// capacity checks.
    /// </summary>
    private Player_ResourceManager playerResources;
    private bool slideOutPanelExtended;
    /// <summary>
    /// Closed X position of the selection panel, recorded in Start; the open position is this plus
    /// 141.
    /// </summary>
    private float slideOutXStart;

    /// <summary>
    /// Invoked on every rejected input and whenever the UI closes.
    /// </summary>
    public UnityEngine.Events.UnityEvent onDeslect;

    /// <summary>
    /// Empty slots get a faded icon and dim text; empty output icons fade further than empty input
    /// icons.
    /// </summary>
    static readonly Color32 iconEmptyColor = new Color32(255, 255, 255, 80);
    static readonly Color32 textEmptyColor = new Color32(83, 88, 96, 255);
    static readonly Color32 iconNotEmptyColor = new Color32(255, 255, 255, 255);
    static readonly Color32 textNotEmptyColor = new Color32(203, 206, 209, 255);
    static readonly Color32 iconEmptyOutputColor = new Color32(255, 255, 255, 10);
    /// <summary>
    /// Output outline colours, swapped by the hover handlers.
    /// </summary>
    static readonly Color32 outlineNormalColor = new Color32(69, 72, 77, 255);
    static readonly Color32 outlineHoverColor = new Color32(123, 185, 31, 255);

    /// <summary>
    /// Subscribes to the global save and load events for the component's lifetime. OnDestroy
    /// removes both handlers so the static events stop calling into a destroyed component.
    /// </summary>
    void Awake()
    {
        EventHandler.SaveRefineries += SaveData;
        EventHandler.LoadRefineries += LoadData;
    }
    void OnDestroy()
    {
        EventHandler.SaveRefineries -= SaveData;
        EventHandler.LoadRefineries -= LoadData;
    }

    void Start()
    {
        // Sets the UI's world rotation to identity so it is not turned with the refinery.
        uiParent.transform.rotation = Quaternion.identity;
        playerResources = Player_ResourceManager.Instance;

        // The closed X must be recorded before CloseUI runs, since CloseUI snaps the panel back to
        // that value.
        if (slideOutPanel)
        {
            slideOutXStart = slideOutPanel.transform.localPosition.x;
        }

        CloseUI();
    }

    /// <summary>
    /// Applies production for time spent in another scene, and does so only when the refinery was
    /// lit and the load is a scene change. Gasoline: units burned = seconds away / burnTime,
    /// clamped to the fuel held, and elapsed burn time = units * burnTime * 0.5. Example: 600 s
    /// away, burnTime 60, 4 units held gives 10 clamped to 4, fuel drops to 0, and elapsed is 120
    /// s. Water and Wind: elapsed = seconds away * burnSpeed.
    /// </summary>
    void DetermineExpenditureBetweenScenes()
    {
        if (!lit || !SaveManager.loadIsSceneChange)
        {
            return;
        }

        float timeElapsed = 0;
        if (fuelType == PowerSource.Gasoline)
        {
            Fuel selectedFuel = fuels[activeFuel];
            float amountBurned = (float)TimeData.timeSpanAwayFromCurrentScene.TotalSeconds / selectedFuel.fuelType.burnTime;
            float realAmount = amountBurned < selectedFuel.amount ? amountBurned : selectedFuel.amount; //Clamped in case too much time passed
            // Only whole units are removed from the slot, but the unrounded count still feeds the
            // elapsed time below.
            selectedFuel.amount -= (int)realAmount;
            float secondsAway = selectedFuel.fuelType.burnTime;
            timeElapsed = realAmount * secondsAway * 0.5f; //Halved
        }

        else if (fuelType == PowerSource.Water)
        {
            timeElapsed = (float)TimeData.timeSpanAwayFromCurrentScene.TotalSeconds * waterFuel.burnSpeed;
        }
        else if (fuelType == PowerSource.Wind)
        {
            timeElapsed = (float)TimeData.timeSpanAwayFromCurrentScene.TotalSeconds * windFuel.burnSpeed;
        }

        // Each input converts whole stacks: burns = elapsed / burnTime, capped at amount /
        // burnStackAmount using integer division. Example: elapsed 120, burnTime 30, amount 10,
        // stack 5 gives min(4, 2) = 2 burns, so the amount drops to 0 and the output gains 2 *
        // outputAmount. No refining bonus is rolled here.
        for (int i = 0; i < inputs.Length; i++)
        {
            Fuel input = inputs[i];

            if (input.amount >= 1)
            {
                int burns = (int)Mathf.Abs(timeElapsed / input.fuelType.burnTime);
                int maxBurnsForInput = Mathf.Abs(input.amount / input.fuelType.burnStackAmount);
                int actualBurnsForInput = Mathf.Min(burns, maxBurnsForInput);

                input.amount -= actualBurnsForInput * input.fuelType.burnStackAmount;
                outputs[i].curAmount += outputs[i].outputAmount * actualBurnsForInput;
            }
        }

        // Redraws the slots after the offline changes.
        UpdateUI();
    }

    /// <summary>
    /// BurnFuel runs before BurnResources. If BurnFuel extinguishes the refinery, BurnResources
    /// still runs once in that frame because lit was checked beforehand.
    /// </summary>
    void Update()
    {
        if (lit)
        {
            BurnFuel();
            BurnResources();
        }
    }

    /// <summary>
    /// Flips lit first, so LightRefinery runs with lit already true, and ExtinguishRefinery sets it
    /// false again.
    /// </summary>
    public void ToggleOn()
    {
        lit = !lit;
        if (lit)
        {
            LightRefinery();
        }
        else
        {
            ExtinguishRefinery();
        }
    }

    /// <summary>
    /// Starts burning. It recounts the burning inputs from scratch and switches the audio,
    /// particles, lit objects and animator On flags. For Gasoline it also locks the fuel toggles to
    /// the active slot.
    /// </summary>
    void LightRefinery()
    {
        lightButton.interactable = true;

        // Recounting keeps the divisor used in BurnResources equal to the inputs that hold
        // material. Inputs holding nothing keep whatever burning flag they had.
        resourcesBurning = 0;
        for (int i = 0; i < inputs.Length; i++)
        {
            if (inputs[i].amount > 0)
            {
                inputs[i].burning = true;
                resourcesBurning++;
            }
        }

        if (activeAudio && idleAudio)
        {
            activeAudio.enabled = true;
            idleAudio.enabled = false;
        }

        litParticle.Play();

        for (int i = 0; i < litObjects.Length; i++)
        {
            litObjects[i].SetActive(true);
        }
        for (int i = 0; i < anims.Length; i++)
        {
            anims[i].SetBool("On", true);
        }

        if (fuelType == PowerSource.Gasoline)
        {
            // With one fuel slot or none, the selection is forced to slot 0.
            if (fuels.Length <= 1)
            {
                print("changing fuel to 0");
                activeFuel = 0;
            }
            CheckParticleColour();
            lightButtonText.text = "Extinguish";
            // Only the active fuel's toggle stays enabled, so the player cannot switch fuel while
            // lit; ExtinguishRefinery re-enables all of them.
            for (int i = 0; i < fuels.Length; i++)
            {
                if (i == activeFuel)
                {
                    fuels[i].toggle.enabled = true;
                    fuels[i].toggle.Activate();
                }
                else
                {
                    fuels[i].toggle.enabled = false;
                }
            }

            // A full timer means the current unit has not started, so one unit is taken up front,
            // and with none held the refinery goes straight out. A partly burnt unit left from
            // before continues without another deduction.
            if(fuels[activeFuel].curBurnTime == fuels[activeFuel].fuelType.burnTime)
            {
                if (fuels[activeFuel].amount <= 0)
                {
                    ExtinguishRefinery();
                    return;
                }
                fuels[activeFuel].amount -= 1;
                fuels[activeFuel].text.text = fuels[activeFuel].amount.ToString("n0");
            }
        }
    }

    /// <summary>
    /// Reverses LightRefinery's visuals and audio and sets lit false. It leaves the inputs' burning
    /// flags and timers as they are, so relighting resumes partly burnt stacks.
    /// </summary>
    void ExtinguishRefinery()
    {
        lit = false;

        for (int i = 0; i < litObjects.Length; i++)
        {
            litObjects[i].SetActive(false);
        }
        for (int i = 0; i < anims.Length; i++)
        {
            anims[i].SetBool("On", false);
        }

        lightButtonText.text = "Light";
        litParticle.Stop();

        if (extinguishParticle)
            extinguishParticle.Play();

        SoundManager.Play3D(extinguish, transform.position);

        if (activeAudio && idleAudio)
        {
            activeAudio.enabled = false;
            idleAudio.enabled = true;
        }
        
        // Unlocks every fuel toggle so the player can choose a different fuel while the refinery
        // is out.
        if(fuelType == PowerSource.Gasoline)
        {
            for (int i = 0; i < fuels.Length; i++)
            {
                fuels[i].toggle.enabled = true;
            }
        }
    }

    /// <summary>
    /// Selects the fuel slot for the next lighting. It is ignored while lit, because the toggles
    /// are locked to the burning fuel, and when slot i holds nothing.
    /// </summary>
    public void SetFuelType(int i)
    {
        if (lit)
        {
            return;
        }

        if (fuels[i].amount == 0)
        {
            return;
        }

        if (Player_ResourceManager.Instance.GetResourceAmount(fuels[i].fuelType, true) == 0 && fuels[i].amount == 0)
        {
            return;
        }
        activeFuel = i;
        SoundManager.Play(increase);
        lightButton.interactable = true;
    }

    /// <summary>
    /// Moves one stack (burnStackAmount) of the input's resource from the player's stock into input
    /// slot resource. A slot with no resource chosen acts as a toggle for the selection panel
    /// instead.
    /// </summary>
    public void AddResource(int resource)
    {
        if (!inputs[resource].fuelType)
        {
            if (slideOutPanelExtended)
            {
                CloseSlideOutPanel();
                return;
            }
            OpenSlideOutPanel(resource);
            return;
        }
        
        //Check if wind or water
        if (fuelType != PowerSource.Wind || fuelType != PowerSource.Water)
        {
            //Check if resource is available
            if (Player_ResourceManager.Instance.GetResourceAmount(inputs[resource].fuelType, true) == 0)
            {
                RejectInput();
                return;
            }
        }

        //if too much resource
        if (inputs[resource].amount + inputs[resource].fuelType.burnStackAmount > playerResources.maxAmount)
        {
            // Rejected when one more stack would push the slot past the player's maxAmount.
            // Example with a maxAmount of 1000: stack 5 and amount 995 gives 1000, which is
            // allowed, and the next press is rejected. A fixed cap of 1000 is also checked below.
            RejectInput();
            return;
        }

        //If filled up 
        if (inputs[resource].amount >= 1000)
        {
            RejectInput();
            return;
        }

        // Looks for the player's stock entry of this resource holding at least one full stack. If
        // no entry qualifies, the loop ends without adding or rejecting, so the press does
        // nothing.
        for (int i = 0; i < playerResources.resources.Length; i++)
        {
            if (playerResources.resources[i].resource == inputs[resource].fuelType && playerResources.resources[i].amount >= inputs[resource].fuelType.burnStackAmount)
            {
                // An empty slot starts with a full timer, so the new stack takes a whole burnTime.
                if (inputs[resource].amount == 0)
                {
                    inputs[resource].curBurnTime = inputs[resource].fuelType.burnTime;
                }

                inputs[resource].amount += inputs[resource].fuelType.burnStackAmount;
                inputs[resource].text.text = inputs[resource].amount.ToString("n0");
                inputs[resource].text.color = textNotEmptyColor;
                inputs[resource].icon.color = iconNotEmptyColor;
                inputs[resource].text.enabled = true;

                playerResources.RemoveResource(inputs[resource].fuelType, inputs[resource].fuelType.burnStackAmount, false, true);
                SoundManager.Play(increase);

                // Wind and water refineries light themselves on the first add. lit is set after
                // LightRefinery because that method does not set it.
                if (fuelType == PowerSource.Wind || fuelType == PowerSource.Water)
                {
                    LightRefinery();
                    lit = true;
                }
                break;
            }
        }
    }
    /// <summary>
    /// Returns one stack to the player through RefundWithOverflow at the player's position, or
    /// whatever remains if less than a stack. Example: stack 5 and amount 3 refunds 3 and empties
    /// the slot. An empty slot rejects the press, and an unselected slot toggles the selection
    /// panel as in AddResource.
    /// </summary>
    public void RemoveResource(int resource)
    {
        if (!inputs[resource].fuelType)
        {
            if (slideOutPanelExtended)
            {
                CloseSlideOutPanel();
                return;
            }
            OpenSlideOutPanel(resource);
            return;
        }

        if (inputs[resource].amount <= 0)
        {
            inputs[resource].text.enabled = false;
            RejectInput();
            return;
        }

        if (inputs[resource].amount >= inputs[resource].fuelType.burnStackAmount)
        {
            inputs[resource].amount -= inputs[resource].fuelType.burnStackAmount;
            Player_ResourceManager.Instance.RefundWithOverflow(inputs[resource].fuelType, inputs[resource].fuelType.burnStackAmount, Singleton<Player>.Instance.transform);
        }
        else
        {
            Player_ResourceManager.Instance.RefundWithOverflow(inputs[resource].fuelType, inputs[resource].amount, Singleton<Player>.Instance.transform);
            inputs[resource].amount -= inputs[resource].amount;
        }

        inputs[resource].text.text = inputs[resource].amount.ToString("n0");
        SoundManager.Play(increase);

        if (inputs[resource].amount <= 0)
        {
            inputs[resource].text.enabled = false;
        }

        // Redraws every input and output slot from the current amounts.
        UpdateInputsAndOutputs();
    }

    /// <summary>
    /// Fuel-slot counterpart of AddResource for gasoline refineries. It applies the same stock,
    /// maxAmount and 1000 checks and rejects with the stop sound and onDeslect. As in AddResource,
    /// the press does nothing when no stock entry holds a full stack.
    /// </summary>
    public void AddFuel(int fuel)
    {
        if (Player_ResourceManager.Instance.GetResourceAmount(fuels[fuel].fuelType, true) == 0)
        {
            SoundManager.Play(stop);
            onDeslect.Invoke();
            return;
        }

        if (fuels[fuel].amount + fuels[fuel].fuelType.burnStackAmount > playerResources.maxAmount)
        {
            SoundManager.Play(stop);
            onDeslect.Invoke();
            return;
        }

        if (fuels[fuel].amount >= 1000)
        {
            SoundManager.Play(stop);
            onDeslect.Invoke();
            return;
        }

        for (int i = 0; i < playerResources.resources.Length; i++)
        {
            if (playerResources.resources[i].resource == fuels[fuel].fuelType && playerResources.resources[i].amount >= fuels[fuel].fuelType.burnStackAmount)
            {
                //Helps to auto select if one fuel is always correct on load
                if(fuels.Length == 1)
                {
                    activeFuel = 0;
                }

                if (fuels[fuel].amount == 0)
                {
                    fuels[fuel].curBurnTime = fuels[fuel].fuelType.burnTime;
                }

                fuels[fuel].amount += fuels[fuel].fuelType.burnStackAmount;
                fuels[fuel].text.text = fuels[fuel].amount.ToString("n0");
                fuels[fuel].text.enabled = true;
                fuels[fuel].text.color = textNotEmptyColor;
                fuels[fuel].icon.color = iconNotEmptyColor;

                playerResources.RemoveResource(fuels[fuel].fuelType, fuels[fuel].fuelType.burnStackAmount, false, true);
                
                SoundManager.Play(increase);
                // Any fuel held makes the refinery lightable.
                lightButton.interactable = true;
                break;
            }
        }
    }

    /// <summary>
    /// Refunds one stack of fuel slot fuel, or the remainder if less, to the player. It then sets
    /// the light button from CheckFuels, so the button stays usable only while some slot holds at
    /// least one unit.
    /// </summary>
    public void RemoveFuel(int fuel)
    {
        if (fuels[fuel].amount <= 0)
        {
            lightButton.interactable = CheckFuels();
            fuels[fuel].text.enabled = false;
            RejectInput();
            return;
        }

        if (fuels[fuel].amount >= fuels[fuel].fuelType.burnStackAmount)
        {
            fuels[fuel].amount -= fuels[fuel].fuelType.burnStackAmount;
            Player_ResourceManager.Instance.RefundWithOverflow(fuels[fuel].fuelType, fuels[fuel].fuelType.burnStackAmount, Singleton<Player>.Instance.transform);
        }
        else
        {
            Player_ResourceManager.Instance.RefundWithOverflow(fuels[fuel].fuelType, fuels[fuel].amount, Singleton<Player>.Instance.transform);
            fuels[fuel].amount -= fuels[fuel].amount;
        }

        fuels[fuel].text.text = fuels[fuel].amount.ToString("n0");
        SoundManager.Play(increase);

        if (fuels[fuel].amount <= 0)
        {
            fuels[fuel].text.enabled = false;
        }
        lightButton.interactable = CheckFuels();
    }

    /// <summary>
    /// Returns true as soon as any fuel slot holds one or more units, and false for an empty fuels
    /// array.
    /// </summary>
    public bool CheckFuels()
    {
        for (int i = 0; i < fuels.Length; i++)
        {
            if (fuels[i].amount >= 1)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// For Gasoline, redraws the fuel slots first, then redraws all input and output slots. If
    /// every fuel slot is empty, the light button is disabled and the selection reset to slot 0.
    /// Water and Wind skip the fuel part.
    /// </summary>
    void UpdateUI()
    {
        if (fuelType == PowerSource.Gasoline)
        {
            foreach (var g in fuels)
            {
                var nonZeroAmount = g.amount > 0;

                g.text.text = g.amount.ToString("n0");
                g.text.color = nonZeroAmount ? textNotEmptyColor : textEmptyColor;
                g.text.enabled = nonZeroAmount;
                g.icon.color = nonZeroAmount ? iconNotEmptyColor : iconEmptyColor;
            }

            bool foundNone = true;
            for (int i = 0; i < fuels.Length; i++)
            {
                if (fuels[i].amount > 0)
                {
                    foundNone = false;
                    lightButton.interactable = true;
                }
            }

            if (foundNone)
            {
                lightButton.interactable = false;
                activeFuel = 0;
            }
        }

        UpdateInputsAndOutputs();
    }

    /// <summary>
    /// Gasoline only: counts the active fuel's timer down by real time. When the timer runs out,
    /// another unit is taken and the timer refilled. When both units and timer are spent, the slot
    /// is shown empty with its stack size and the refinery goes out. Example: burnTime 10 and 1
    /// unit left after lighting gives about 10 s on the current unit, then the unit is taken, 10 s
    /// more, then extinguish.
    /// </summary>
    void BurnFuel()
    {
        if (fuelType == PowerSource.Gasoline)
        {
            // Keeps the active fuel's toggle shown as active every frame.
            if (!fuels[activeFuel].toggle.isActive)
            {
                fuels[activeFuel].toggle.Activate();
            }
            
            if (fuels[activeFuel].amount <= 0 && fuels[activeFuel].curBurnTime <= 0)
            {
                fuels[activeFuel].amount = 0;
                fuels[activeFuel].curBurnTime = 0;
                fuels[activeFuel].imageFill.fillAmount = 0;
                fuels[activeFuel].text.color = textEmptyColor;
                fuels[activeFuel].text.text = fuels[activeFuel].fuelType.burnStackAmount.ToString();
                ExtinguishRefinery();
                return;
            }

            if (fuels[activeFuel].curBurnTime <= 0)
            {
                fuels[activeFuel].amount -= 1;
                fuels[activeFuel].curBurnTime = fuels[activeFuel].fuelType.burnTime;
                fuels[activeFuel].text.text = fuels[activeFuel].amount.ToString("n0");
            }

            fuels[activeFuel].curBurnTime -= Time.deltaTime;
            // The fill gauge shows the fraction of the current unit still left.
            fuels[activeFuel].imageFill.fillAmount = fuels[activeFuel].curBurnTime / fuels[activeFuel].fuelType.burnTime;
        }
    }

    /// <summary>
    /// Advances each burning input's timer. When it runs out, one stack is consumed and outputs[i]
    /// gains outputAmount plus a possible bonus of 1. Timers run at the power source's burnSpeed
    /// divided by resourcesBurning. Inputs that gain material while lit join the burning set at the
    /// end of the loop.
    /// </summary>
    void BurnResources()
    {
        if (fuelType == PowerSource.Gasoline)
        {
            CheckParticleColour();
        }

        for (int i = 0; i < inputs.Length; i++)
        {
            if (inputs[i].burning )
            {

                // A burning input found empty leaves the burning set, and if it was the last one
                // the refinery goes out. The return skips the remaining inputs for this frame.
                if (inputs[i].amount <= 0)
                {
                    inputs[i].icon.color = iconEmptyColor;
                    inputs[i].text.color = textEmptyColor;
                    inputs[i].text.text = inputs[i].fuelType.burnStackAmount.ToString();
                    inputs[i].burning = false;
                    inputs[i].imageFill.fillAmount = 0;
                    inputs[i].text.enabled = true;
                    resourcesBurning--;
                    if(resourcesBurning == 0)
                    {
                        ExtinguishRefinery();
                    }
                    return;
                }

                // A stack is taken when its timer expires, not when it starts.
                if (inputs[i].curBurnTime <= 0)
                {
                    inputs[i].amount -= inputs[i].fuelType.burnStackAmount;
                    inputs[i].curBurnTime = inputs[i].fuelType.burnTime;
                    inputs[i].text.text = inputs[i].amount.ToString("n0");
                    
                    // Random.Range(0, 100) on ints yields 0 to 99, so refiningBonusChance acts as
                    // a percentage. A chance of 25 adds 1 extra output on 25 of the 100 possible
                    // values.
                    int bonus = UnityEngine.Random.Range(0, 100);
                    if(bonus < outputs[i].resource.refiningBonusChance)
                    {
                        bonus = 1;
                    }
                    else
                    {
                        bonus = 0;
                    }

                    outputs[i].text.enabled = true;
                    outputs[i].curAmount += outputs[i].outputAmount + bonus;
                    outputs[i].icon.color = iconNotEmptyColor;
                    outputs[i].text.text = outputs[i].curAmount.ToString("n0");
                    outputs[i].text.color = textNotEmptyColor;
                    outputs[i].text.enabled = true;
                    SoundManager.Play3D(outputs[i].sound, transform.position);


                }

                // Example: Gasoline burnSpeed 2 with 4 burning inputs drains each timer by 0.5 per
                // second, so a burnTime of 10 takes 20 s.
                if (fuelType == PowerSource.Gasoline)
                {
                    inputs[i].curBurnTime -= (fuels[activeFuel].fuelType.burnSpeed * Time.deltaTime)/resourcesBurning;
                }
                else if (fuelType == PowerSource.Water)
                {
                    inputs[i].curBurnTime -= (Time.deltaTime * waterFuel.burnSpeed) / resourcesBurning;
                }
                else if (fuelType == PowerSource.Wind)
                {
                    inputs[i].curBurnTime -= (Time.deltaTime * windFuel.burnSpeed) / resourcesBurning;
                }

                inputs[i].imageFill.fillAmount = inputs[i].curBurnTime / inputs[i].fuelType.burnTime;

            }

            // Inputs refilled while lit, or not counted at lighting, start burning here and raise
            // the divisor.
            if (!inputs[i].burning && inputs[i].amount > 0)
            {
                inputs[i].icon.color = iconNotEmptyColor;
                inputs[i].burning = true;
                resourcesBurning++;
            }

        }

    }

    /// <summary>
    /// Highlights an output for collecting only when it holds something.
    /// </summary>
    public void EnterHoverOutput(int i)
    {
        if (outputs[i].curAmount > 0)
        {
            Cursor_Manager.Instance.SetCursor(CursorTypes.Click);
            outputs[i].hoverEffect.SetActive(true);
            outputs[i].outline.color = outlineHoverColor;
        }
    }

    /// <summary>
    /// Always resets the cursor and highlight, whatever the output holds.
    /// </summary>
    public void ExitHoverOutput(int i)
    {
        Cursor_Manager.Instance.SetCursor(CursorTypes.Normal);
        outputs[i].hoverEffect.SetActive(false);
        outputs[i].outline.color = outlineNormalColor;
    }

    /// <summary>
    /// Gives the whole output amount to the player at the player's position, then shows the slot as
    /// empty and clears the hover state.
    /// </summary>
    public void TakeOutput(int i)
    {
        if (outputs[i].curAmount == 0)
        {
            return;
        }

        Player_ResourceManager.Instance.RefundWithOverflow(outputs[i].resource, outputs[i].curAmount, Singleton<Player>.Instance.transform);
        outputs[i].curAmount = 0;

        if (outputs[i].curAmount <= 0)
        {
            outputs[i].curAmount = 0;
            outputs[i].icon.color = iconEmptyOutputColor;
            outputs[i].text.text = "";
            ExitHoverOutput(i);
        }

        UpdateInputsAndOutputs();
    }

    /// <summary>
    /// Restarts the lit particle when the UI opens while lit, then redraws all slots.
    /// </summary>
    public void OpenUI()
    {
        uiParent.SetActive(true);
        SoundManager.Play3D(open, transform.position);
        if (lit)
        {
            litParticle.Play();
        }

        UpdateUI();

    }

    /// <summary>
    /// Hides the UI and snaps the selection panel to its closed X without a tween, clearing the
    /// extended flag so the next toggle opens it.
    /// </summary>
    public void CloseUI()
    {
        uiParent.SetActive(false);
        
        //Slide out panel
        if (slideOutPanel)
        {
            var pos = slideOutPanel.transform.localPosition;
            pos.x = slideOutXStart;
            slideOutPanel.transform.localPosition = pos;
            slideOutPanelExtended = false;
        }

        onDeslect.Invoke();
    }

    /// <summary>
    /// Snapshots the lit state, the fuel selection and every slot into SaveManager.refineries,
    /// keyed by world position. A record already at that key is overwritten, so two refineries at
    /// the same position share one entry.
    /// </summary>
    public void SaveData()
    {
        RefineryObject refObj = new RefineryObject();

        refObj.positionID = new SerializableVector3(transform.position);
        refObj.active = lit;
        refObj.targetFuel = activeFuel;

        refObj.SaveFuels(fuels);
        refObj.SaveInputs(inputs);
        refObj.SaveOutputs(outputs);

        if(SaveManager.refineries.ContainsKey(refObj.positionID))
        {
            SaveManager.refineries[refObj.positionID] = refObj;
            return;
        }
        SaveManager.refineries.Add(refObj.positionID, refObj);
    }

    /// <summary>
    /// Looks up this refinery's record by position; when none exists, refObj stays null and
    /// RestoreData applies defaults. The between-scenes catch-up runs after restoring, so it works
    /// on the restored amounts.
    /// </summary>
    public void LoadData()
    {
        SerializableVector3 posID = new SerializableVector3(transform.position);
        RefineryObject refObj;

        SaveManager.refineries.TryGetValue(posID, out refObj);

        RestoreData(refObj);
        DetermineExpenditureBetweenScenes();

        // The load handler removes itself after one load when the global flag asks for it;
        // OnDestroy removing it again has no effect.
        if (EventHandler.UnsubAfterLoad)
        {
            EventHandler.LoadRefineries -= LoadData;
        }
    }
    
    /// <summary>
    /// Rebuilds all state and visuals from a saved record, or from defaults when rO is null. Saved
    /// fuels, inputs and outputs are read at the same index as the component's arrays, so each
    /// saved array must have at least as many entries.
    /// </summary>
    public void RestoreData(RefineryObject rO)
    {
        bool foundData = rO != null;

        lit = foundData ? rO.active : false;
        activeFuel = foundData ? rO.targetFuel : 0;
        // A stored selection past the end of fuels falls back to slot 0.
        if (activeFuel >= fuels.Length)
        {
            activeFuel = 0;
        }

        if (activeAudio && idleAudio)
        {
            if (lit)
            {
                activeAudio.enabled = true;
                idleAudio.enabled = false;
            }
            else
            {
                activeAudio.enabled = false;
                idleAudio.enabled = true;
            }
        }

        //Set type from name
        for (int i = 0; i < inputs.Length; i++)
        {
            var input = inputs[i];
            // The chosen input resource is restored by matching the saved name against the slot's
            // option list. With no match, the current fuelType stays.
            if (input.fuelTypes.Length > 0 && foundData)
            {
                for (int t = 0; t < input.fuelTypes.Length; t++)
                {
                    if (input.fuelTypes[t].name == rO.inputs[i].name)
                    {
                        input.fuelType = input.fuelTypes[t];
                        break;
                    }
                }
            }

            input.amount = foundData ? rO.inputs[i].amount : input.amount;
            // Without saved data, an input keeps its amount and starts with a full timer, or with
            // 0 when it has no resource.
            input.curBurnTime = foundData ? rO.inputs[i].burnTime : input.fuelType != null ? input.fuelType.burnTime : 0;
            input.imageFill.fillAmount = input.fuelType != null ? input.curBurnTime / input.fuelType.burnTime : 0;
            input.text.text = input.amount.ToString("n0");
            if (input.amount == 0)
            {
                input.imageFill.fillAmount = 0;
            }
        }
        for (int i = 0; i < fuels.Length; i++)
        {
            var fuel = fuels[i];

            // Without saved data, fuel slots empty out with a full timer. Empty slots show their
            // stack size in the empty style.
            fuel.amount = foundData ? rO.fuels[i].amount : 0;
            fuel.curBurnTime = foundData ? rO.fuels[i].burnTime : fuel.fuelType.burnTime;
            fuel.imageFill.fillAmount = fuel.curBurnTime / fuel.fuelType.burnTime;
            fuel.text.text = fuel.amount.ToString("n0");
            if (fuel.amount == 0)
            {
                fuel.icon.color = iconEmptyColor;
                fuel.imageFill.fillAmount = 0;
                fuel.text.color = textEmptyColor;
                fuel.text.text = fuels[i].fuelType.burnStackAmount.ToString();
            }
            else
            {
                fuel.icon.color = iconNotEmptyColor;
                fuel.text.color = textNotEmptyColor;
            }

        }

        for (int i = 0; i < outputs.Length; i++)
        {
            var output = outputs[i];

            output.curAmount = foundData ? rO.outputs[i].amount : 0;
            output.hoverEffect.SetActive(false);
            output.outline.color = outlineNormalColor;
            if (output.curAmount == 0)
            {
                output.icon.color = iconEmptyOutputColor;
                output.text.text = "";
            }
            else
            {
                output.icon.color = iconNotEmptyColor;
                output.text.text = output.curAmount.ToString("n0");
                output.text.enabled = true;
            }   
        }

        // Relighting through LightRefinery recounts the burning inputs; for Gasoline it takes a
        // unit only when the saved timer is full. When not lit, the light button is enabled if any
        // input holds material and is otherwise left as it was.
        if (lit)
        {
            LightRefinery();
        }
        else
        {
            for (int i = 0; i < inputs.Length; i++)
            {
                if (inputs[i].amount > 0)
                {
                    lightButton.interactable = true;
                    break;
                }
            }
        }

        UpdateInputsAndOutputs();
    }

    /// <summary>
    /// Called by buttons that reject player input
    /// </summary>
    public void RejectInput()
    {
        SoundManager.Play(stop);
        onDeslect.Invoke();
    }

    /// <summary>
    /// Returns everything held in fuels, inputs and outputs at the refinery's own position rather
    /// than the player's, and zeroes the amounts without redrawing the UI.
    /// </summary>
    public void RefundContents()
    {
        var refundPos = transform;

        foreach (var fuel in fuels)
        {
            if (fuel.amount > 0)
            {
                Player_ResourceManager.Instance.RefundWithOverflow(fuel.fuelType, fuel.amount, refundPos);
                fuel.amount = 0;
            }
        }

        foreach (var input in inputs)
        {
            if (input.amount > 0)
            {
                Player_ResourceManager.Instance.RefundWithOverflow(input.fuelType, input.amount, refundPos);
                input.amount = 0;
            }
        }

        foreach (var output in outputs)
        {
            if(output.curAmount > 0)
            {
                Player_ResourceManager.Instance.RefundWithOverflow(output.resource, output.curAmount, refundPos);
                output.curAmount = 0;
            }
        }
    }

    /// <summary>
    /// When timeHour is above 18 or below 6, or the scene is a cave, the flame particle keeps the
    /// same RGB at alpha 0.21; otherwise it is fully opaque.
    /// </summary>
    void CheckParticleColour()
    {
        var main = litParticle.main;

        if (Singleton<GameManager>.Instance.timeHour > 18f || Singleton<GameManager>.Instance.timeHour < 6f || SceneUtils.IsCave())
        {
            main.startColor = new Color(0.9372f, 0.6627f, 0.1843f, 0.21f);
        }
        else
        {
            main.startColor = new Color(0.9372f, 0.6627f, 0.1843f, 255f/255f);
        }
    }

    /// <summary>
    /// Callback given to each resource button. It puts the refinery out and returns the slot's
    /// current input and its output to the player. It then assigns the new resource, from which
    /// UpdateInputsAndOutputs derives the output resource and yield.
    /// </summary>
    void SelectInputResource(int index, Scriptable_Resource resource)
    {
        if (lit)
        {
            ExtinguishRefinery();
        }

        Transform refundPos = Singleton<Player>.Instance.transform;

        if (inputs[index].amount > 0)
        {
            Player_ResourceManager.Instance.RefundWithOverflow(inputs[index].fuelType, inputs[index].amount, refundPos);
            inputs[index].amount = 0;
        }

        if (outputs[index].curAmount > 0)
        {
            Player_ResourceManager.Instance.RefundWithOverflow(outputs[index].resource, outputs[index].curAmount, refundPos);
            outputs[index].curAmount = 0;
        }

        inputs[index].fuelType = resource;

        UpdateInputsAndOutputs();

        CloseSlideOutPanel();
    }

    /// <summary>
    /// Rebuilds the selection grid with one button per option of that input and slides the panel
    /// open. An input with no options leaves the panel as it is.
    /// </summary>
    void OpenSlideOutPanel(int inputIndex)
    {
        Fuel thisInput = inputs[inputIndex];

        if (thisInput.fuelTypes == null || thisInput.fuelTypes.Length == 0)
        {
            return;
        }

        //Reset first
        for (int i = 0; i < slideOutGridParent.childCount; i++)
        {
            // Destroy takes effect at the end of the frame, so childCount does not shrink during
            // this loop and every old button is reached.
            Destroy(slideOutGridParent.GetChild(i).gameObject);
        }

        foreach (var resource in thisInput.fuelTypes)
        {
            var resourceButton = Instantiate(resourceButtonPrefab, slideOutGridParent);
            resourceButton.Set(resource, inputIndex, SelectInputResource);
        }

        // Tweens are tagged with this component as their id, so killing by id stops a
        // half-finished open or close before the new move starts. The panel moves 141 units right
        // of its closed X over 0.5 s.
        DG.Tweening.DOTween.Kill(this);
        slideOutPanelExtended = true;
        slideOutPanelToggleButtonOpenGlyph.SetActive(false);
        slideOutPanelToggleButtonCloseGlyph.SetActive(true);
        float distanceToTravel = (slideOutPanel.transform.localPosition.x - slideOutXStart) / 141F;
        slideOutPanel.transform.DOLocalMoveX(slideOutXStart + 141f, 0.5f).SetEase(Ease.OutBack).SetId(this);
    }
    /// <summary>
    /// Slides the panel back to the X recorded in Start and swaps the toggle glyphs.
    /// </summary>
    void CloseSlideOutPanel()
    {
        DG.Tweening.DOTween.Kill(this);
        slideOutPanelExtended = false;
        slideOutPanelToggleButtonOpenGlyph.SetActive(true);
        slideOutPanelToggleButtonCloseGlyph.SetActive(false);
        float distanceToTravel = (slideOutPanel.transform.localPosition.x - slideOutXStart) / 110F;
        slideOutPanel.transform.DOLocalMoveX(slideOutXStart , 0.5f).SetEase(Ease.InBack).SetId(this);
    }

    /// <summary>
    /// The toggle button opens the options for input 0.
    /// </summary>
    public void ToggleSlideOutPanel()
    {
        if (slideOutPanelExtended)
        {
            CloseSlideOutPanel();
            return;
        }
        OpenSlideOutPanel(0);
    }

    /// <summary>
    /// UI Only function; updates the UI elements of the inputs and outputs
    /// </summary>
    void UpdateInputsAndOutputs()
    {
        for (int i = 0; i < inputs.Length; i++)
        {
            var input = inputs[i];
            var output = outputs[i];

            // An input with options but none chosen shows both its slot and its output blank,
            // using the placeholder sprite, or hiding the icon when there is none.
            if (input.fuelTypes.Length > 0 && input.fuelType == null)
            {
                input.fuelType = null;
                input.icon.sprite = noSelectedResourceSprite;
                if (!noSelectedResourceSprite)
                {
                    input.icon.enabled = false;
                }
                input.text.text = string.Empty;
                input.text.enabled = false;
                output.resource = null;
                output.icon.sprite = noSelectedResourceSprite;
                if (!noSelectedResourceSprite)
                {
                    output.icon.enabled = false;
                }
                output.text.text = string.Empty;
                output.text.enabled = false;
                continue;
            }

            // From here fuelType must be set; inputs with no option list rely on a fuelType being
            // assigned. Empty inputs show the stack size that one press adds, in the empty colour.
            input.icon.sprite = input.fuelType.icon;
            input.icon.color = input.amount > 0 ? iconNotEmptyColor : iconEmptyColor;
            input.icon.enabled = true;
            input.text.text = input.amount > 0 ? input.amount.ToString("n0") : input.fuelType.burnStackAmount.ToString("n0");
            input.text.color = input.amount > 0 ? textNotEmptyColor : textEmptyColor;
            input.text.enabled = true;
            // The output's resource and per-stack yield come from the input resource, so changing
            // the input changes what BurnResources adds to outputs[i].
            output.resource = input.fuelType.refinesTo;
            output.icon.sprite = input.fuelType.refinesTo.icon;
            output.icon.color = output.curAmount > 0 ? iconNotEmptyColor : iconEmptyOutputColor;
            output.icon.enabled = true;
            output.text.text = output.curAmount.ToString("n0");
            output.text.color = output.curAmount > 0 ? textNotEmptyColor : textEmptyColor;
            output.text.enabled = true;
            output.outputAmount = input.fuelType.refiningOutputAmount;
        }
    }
}
