using System.Collections.Generic;
using UnityEngine;
using FIMSpace.Jiggling;
using HighlightPlus;
using Stem;

// The majority of this script is for reading the current time and checking if it's significant enough to display a change in our plant
// Plant script sits on the base object that manages all of the phass and times
// Acts as a prefab which gets instanciated on the PlantZone object
// Information is saved here and called from save manager 

public class Plant : MonoBehaviour
{
    public static Plant plantUnderInspection;
    public PlantZoneType zoneType;
    public TimeUnit updateFrequency;
    [HideInInspector] [SerializeField] private int _stageNum;
    /// <summary>
    /// The setter clamps to the last stage, so stepping past the final stage leaves the plant fully
    /// grown instead of throwing.
    /// </summary>
    public int stageNum { get { return _stageNum; } private set { _stageNum = Mathf.Clamp(value, 0, growthStages.Length - 1); } }
    public FarmPlot farm;
    public PlantStage[] growthStages;
    public PlantZone pZone;
    public HighlightEffect highLight;
    public ParticleSystem plantParticles;
    public ParticleSystem harvestParticles;
    [SoundID] public ID plantSFX;
    [SoundID] public ID harvestSFX;
    public TimeUnit SubscribedEventUnit = TimeUnit.NONE;
    /// <summary>
    /// Reads the clamped index, so this always names a real stage while growthStages has at least
    /// one entry.
    /// </summary>
    public PlantStage currentStage { get { return growthStages[stageNum]; } }
    private TimeData plantedTime;
    public bool fullGrown { get { return stageNum == growthStages.Length - 1; } }
    /// <summary>
    /// Water demand this crop adds to its plot's burden while planted, and removes again on
    /// harvest.
    /// </summary>
    public TimeData waterBurden = new TimeData(0, 0, 0, 2);
    public bool specialDebug;


    /// <summary>
    /// Sum of every stage's duration; for example three stages of 1, 2 and 3 days give 6 days.
    /// </summary>
    public TimeData TotalGrowthTime
    {
        get
        {
            TimeData all = TimeData.zero;

            foreach (PlantStage phase in growthStages)
            {
                all += phase.duration;
            }
            return all;
        }
    }
    // The time this plant is fully grown and ready to be harvested
    public TimeData TimeUntilMaturity { get { return plantedTime + TotalGrowthTime; } }

    /// <summary>
    /// The stage start time is set before plantedTime reads it, so this order matters.
    /// </summary>
    private void Awake()
    {
        stageNum = 0;
        SetGrowthStage(TimeData.currentTime);
        HandleSubscribe();
        plantedTime = currentStage.startTime;
    }

    private void OnEnable()
    {
        // If we reload the plant, we want it to jiggle again
        if (GetComponent<FJiggling_Simple>() != null)
        {
            GetComponent<FJiggling_Simple>().StartJiggle();
        }
    }

    private void OnDisable()
    {
        StopGrowthChecks();
    }

    /// <summary>
    /// The log flags a plant destroyed while not subscribed to saving.
    /// </summary>
    private void OnDestroy()
    {
        if (!EventHandler.IsSubscribed(Save))
        {
            Debug.LogFormat("Plant: {0} at pos: {1} destroyed and not subscribed", name, transform.localPosition.ToString("F2"));
        }
        HandleUnsubscribe();
    }

    /// <summary>
    /// Stages missed while off screen are caught up first, then half-hour checks resume. Fully
    /// grown or unplanted plants skip both.
    /// </summary>
    private void OnBecameVisible()
    {
        if (specialDebug)
        {
            Debug.Log("Plant Visible");
        }

        // Hz Thing - Only want to do these if we can actually loosen the timer
        if (!fullGrown && farm)
        {
            GrowOffScreen();
            TOD_Time.OnHalfHour += UpdateGrowthStage;
        }
    }

    private void OnBecameInvisible()
    {
        if (specialDebug)
        {
            Debug.Log("Plant Invisible");
        }

        StopGrowthChecks();
    }

    private void HandleSubscribe()
    {
        EventHandler.SavePlants += Save;
    }
    private void HandleUnsubscribe()
    {
        EventHandler.SavePlants -= Save;

        StopGrowthChecks();
    }
    /// <summary>
    /// Advances at most one stage per call. The plot must stay watered until the stage's end time,
    /// and must not be dry now.
    /// </summary>
    private void UpdateGrowthStage()
    {
        if (specialDebug)
        {
            Debug.Log("Updatin growth stage");
        }

        // Our plant is in the next growth stage if it has waited long enough and is still watered
        bool waitedLongEnough = TimeData.currentTime >= currentStage.endTime;
        bool stillWatered = farm.dryTime >= currentStage.endTime;

        if (waitedLongEnough && stillWatered && !farm.isDry)
        {
            stageNum++;
            SetGrowthStage(TimeData.currentTime);
            if (specialDebug)
            {
                Debug.LogFormat("{0} at stage {1}", name, stageNum);
            }
        }
        
        // Check if our plant is fully grown
        if (fullGrown)
        {
            StopGrowthChecks();
        }
    }
    /// <summary>
    /// Hides every stage object and then shows only the current one. Its collider becomes the
    /// plot's first interaction collider so interaction matches the visible model.
    /// </summary>
    private void SetGrowthStage(TimeData startTime)
    {
        // Turn off all our game objects
        foreach (PlantStage stage in growthStages)
        {
            if (stage != null && stage.obj)
            {
                stage.obj.SetActive(false);
            }
            else
            {
                // This log reads stage.description, so a null stage entry would throw here.
                Debug.LogFormat("Stage with description '{0}' was null when trying to turn off all stages", stage.description);
            }
        }

        // We want to start our stage
        currentStage.StartStage(startTime);
        if (pZone)
        {
            pZone.interactObj.interactionColliders[0] = currentStage.interactCol;
        }
    }

    /// <summary>
    /// Removes this handler from every time event. Removing a handler that was never added has no
    /// effect, so this can run any number of times.
    /// </summary>
    private void StopGrowthChecks()
    {
        if (specialDebug)
        {
            Debug.Log("Stop Growth");
        }

        SubscribedEventUnit = TimeUnit.NONE;
        TOD_Time.OnYear -= UpdateGrowthStage;
        TOD_Time.OnMonth -= UpdateGrowthStage;
        TOD_Time.OnDay -= UpdateGrowthStage;
        TOD_Time.OnHour -= UpdateGrowthStage;
        TOD_Time.OnHalfHour -= UpdateGrowthStage;
    }
    // Requried to optimise the update of seeds
    private void UpdateCheckFrequency()
    {
        if (fullGrown)
        {
            return;
        }

        if (specialDebug)
        {
            Debug.Log("Update check Hz");
        }

        updateFrequency = TimeData.GetUpdateFrequency(currentStage.duration, currentStage.endTime, specialDebug);
    }

    /// <summary>
    /// Adds this crop's water burden before the first growth check, so the plot's demand already
    /// counts this plant.
    /// </summary>
    public void PlantDown(FarmPlot f, int plantStage = 0, bool playEffects = true)
    {
        farm = f;
        farm.burden = TimeData.AddTimes(farm.burden, waterBurden);
        stageNum = plantStage;
        SetGrowthStage(TimeData.currentTime);
        UpdateGrowthStage();

        if (playEffects)
        {
            SoundManager.Play3D(plantSFX, transform.position);
            if (plantParticles)
            {
                Instantiate(plantParticles, transform.position, transform.rotation);
            }
        }
    }

    public void Harvest()
    {
        SoundManager.Play3D(harvestSFX, transform.position);

        if (harvestParticles)
        {
            Instantiate(harvestParticles, transform.position, transform.rotation);
        }

        foreach (ItemDrop drop in currentStage.drops)
        {
            drop.SpawnDrops(transform.position);
        }

        // Returns the water burden added in PlantDown. A harvest without an earlier PlantDown
        // would subtract burden that was never added.
        farm.burden = TimeData.RemoveTimes(farm.burden, waterBurden);
    }

    public void HarvestViaDMG()
    {
        pZone.HarvestCrop(pZone.transform);
    }

    private void Save()
    {
        PlantSaveData data = new PlantSaveData(this);
        SaveManager.playerCrops.crops.Add(data);
    }
    /// <summary>
    /// Restores the saved stage and its start time, so end times continue from the saved start
    /// rather than the load moment.
    /// </summary>
    public void Load(PlantSaveData pData)
    {
        stageNum = pData.stage;
        SetGrowthStage(pData.stageStartTime);
    }

    /// <summary>
    /// Chains missed stages one after another. Each new stage starts at the previous stage's end,
    /// not at the current time. Example: 2-day stages started on day 0, checked on day 5, reach
    /// stage 2 starting on day 4.
    /// </summary>
    private void GrowOffScreen()
    {
        // Check to see how many times in which we went through an update
        for (int i = stageNum; i < growthStages.Length; i++)
        {
            // If plant has grown enough and it's still watered
            if (TimeData.currentTime >= currentStage.endTime && farm.dryTime >= currentStage.endTime)
            {
                // We want to update our growth stage again
                stageNum += 1;
                if (stageNum > 0)
                {
                    currentStage.startTime = growthStages[stageNum - 1].endTime;
                    SetGrowthStage(currentStage.startTime);
                }
                continue;
            }

            break;
        }

        UpdateGrowthStage();
    }
}

[System.Serializable]
public class PlantStage
{
    public GameObject obj;
    public Collider interactCol;
    public TimeData duration;
    private TimeData _startTime;
    public TimeData startTime { get { return _startTime; } set { _startTime = value; } }
    public TimeData endTime { get { return startTime + duration; } }
    [TextArea] public string description;
    public ItemDrop[] drops;

    public void StartStage(TimeData stageStartTime)
    {
        startTime = stageStartTime;
        obj.SetActive(true);
    }

    public void DebugErrorInGrowthStage()
    {
        bool error = false;

        int difference = (int)(endTime - startTime).timeInDays;
        if (difference != (int)duration.timeInDays)
        {
            error = true;
            Debug.LogFormat("Plant: {2} - lPos: {3} = Caluclated Difference: {0} does not equal stage's duration of {1}", difference, duration.timeInDays, obj.name, obj.transform.localPosition.ToString("F2"));
        }

        TimeData lineUp = startTime + duration;
        if (lineUp != endTime)
        {
            error = true;
            Debug.LogFormat("Plant: {2} - lPos: {3} = Calculated endtime: {0} doest not equal endTime: {1}", lineUp.ToString(), endTime.ToString(), obj.name, obj.transform.localPosition.ToString("F2"));
        }

        if (error)
        {
            Debug.LogFormat("Plant: {0} - lPos: {1} | Start: {2}, Duration: {3}, End: {4}", obj.name, obj.transform.localPosition.ToString("F2"), startTime, duration, endTime);
        }

    }
}

/// <summary>
/// Crop prefabs are loaded once from Resources when this class is first touched; Init only forces
/// that to happen.
/// </summary>
public class PlantManager
{
    public static List<Plant> crops;

    static PlantManager() // Static constructors get called automatically when you access with static properties of the class
    {
        crops = new List<Plant>();
        Object[] loadedCrops = Resources.LoadAll("Farm/Crops", typeof(Plant));
        foreach (Object obj in loadedCrops)
        {
            Plant crop = obj as Plant;
            crops.Add(crop);
        }
    }

    public static void Init()
    {
        Debug.Log("PlantManager initialized");
    }

    /// <summary>
    /// Matches on the exact prefab name and returns null when no crop has that name.
    /// </summary>
    public static Plant GetCropByName(string wantedPlant)
    {
        foreach (Plant crop in crops)
        {
            if (crop.name == wantedPlant)
            {
                return crop;
            }
        }

        return null;
    }
}
