using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FarmPlot : MonoBehaviour
{
    TimeData _wateredTime;
    /// <summary>
    /// Time a plot stays wet after its water source stops, before burden is subtracted.
    /// </summary>
    public TimeData baseWaterRetention = new TimeData(0, 0, 1); //How long plots stay watered after losing connection
    public static int maxWaterLevel = 10;
    public TimeData burden; //How long lost from water retention
    [Range(0, 1)]
    public float water; //Goal is to reach 1.0, once reached, the farm data dries itself out consistently
    public bool active; //once a player plants on me, this becomes true and I'll begin drying out
    UnityEngine.MaterialPropertyBlock matPropBlock;
    [SerializeField]
    PlantZone[] plantZones = new PlantZone[0];
    public CheddarHighlight soilHighlight;
    public MeshRenderer soil;
    public Material unWatered;
    public Material watered;
    public AnimationCurve dryCurve;
    [HideInInspector, SerializeField] int _waterLevel;
    public PlaceableObject pO;
    public RangeIndicatorHandler rangeHandler;
    public WaterTower waterTower;
    public float soilChangeRate = 0.2f;
    float nextSoildChange = 0f;
    public float materialChangeSpeed = 0.005f;
    Transform xform;

    public static PlantZone closestPlantZone;

    #region Properties
    public TimeData WateredTime
    {
        get
        {
            // Lattice zones count as always just watered, so they never dry.
            if (plantZones[0].zoneType == PlantZoneType.Lattice)
                return TimeData.currentTime;

            // first, check if tower is pointing at me, just to make sure
            SearchForFilledWaterTower();
            // if tower is filled with water, and it's pointing at me, it should be wet
            if (waterTower && waterTower.waterLevel > 0)
                return _wateredTime = TimeData.currentTime;

            // Without a filled tower this is the last recorded watering time.
            return _wateredTime;
        }
        set
        {
            // if not part of water structure, allow manual update
            if (!waterTower || waterTower.waterLevel == 0)
                _wateredTime = value;
        }
    }

    /// <summary>
    /// Moment the plot becomes dry: last watering plus the adjusted retention.
    /// </summary>
    public TimeData dryTime
    {
        get
        {
            if (plantZones[0].zoneType != PlantZoneType.Lattice)
                return WateredTime + adjustedRetention;

            return TimeData.currentTime + adjustedRetention;
        }
    }

    /// <summary>
    /// For example one unit of retention minus a quarter unit of burden leaves three quarters.
    /// </summary>
    public TimeData adjustedRetention => baseWaterRetention - burden;

    /// <summary>
    /// Fraction of the time from watering to drying that has passed, clamped to 0..1.
    /// </summary>
    public float targetWater => Mathf.InverseLerp(WateredTime.timeInDays, dryTime.timeInDays, TimeData.currentTime.timeInDays);
    public bool isDry => IsDry();
    #endregion

    void Awake()
    {
        xform = transform;

        // Stays disabled until the plot is visible, so Update only runs on screen.
        enabled = false;
        //let plants know what farm plot they're on
        foreach (var p in plantZones)
            p.farmPlot = this;

        //setup watering time
        WateredTime = new TimeData(0, 0, 0);

        // Save, load and tower events are bound here for the object's lifetime; WaterSoil only
        // while enabled.
        HandleSubscription();
        matPropBlock = new UnityEngine.MaterialPropertyBlock();

        // no plot arrows means it's a lattice and doesn't need it
        if (rangeHandler)
            IrrigationManager.activeFarms.Add(this);

        // Wets the plot right away if any tower in range already holds water.
        if (IrrigationManager.GetTowersInRange(xform).Where(x => x.waterLevel > 0).Count() > 0)
            OnWaterSoil(gameObject);
        // Starts at full wetness; ChangeSoilMaterial then eases it towards targetWater.
        water = 1;
        pO = GetComponent<PlaceableObject>();
        //If there is no soil highlight setup it shouldnt call SetupSoilHighlight, This would prevent there from being a nullreference error if there is no soilhighlight script

        if (soilHighlight)
            soilHighlight.Setup();
    }

    void OnDestroy()
    {
        HandleUnsubscription();
        IrrigationManager.activeFarms.Remove(this);
    }

    void HandleSubscription()
    {
        EventHandler.SaveWater += SaveWaterLevel;
        EventHandler.LoadPlants += LoadPlant;
        EventHandler.LoadWater += LoadWaterlevel;
        EventHandler.TowerPlaced += OnWaterTowerPlaced;
    }

    void HandleUnsubscription()
    {
        EventHandler.SaveWater -= SaveWaterLevel;
        EventHandler.LoadPlants -= LoadPlant;
        EventHandler.LoadWater -= LoadWaterlevel;
        EventHandler.TowerPlaced -= OnWaterTowerPlaced;
        // TowerRemoved is only added once a tower is linked, but removing an unbound handler does
        // nothing.
        EventHandler.TowerRemoved -= OnWaterTowerRemoved;
    }

    void OnEnable()
    {
        EventHandler.WaterSoil += OnWaterSoil;
    }

    void OnDisable()
    {
        EventHandler.WaterSoil -= OnWaterSoil;
    }

    void OnBecameVisible()
    {
        enabled = true;
        // Snaps wetness to the current target so a plot coming into view does not fade from a
        // stale value.
        water = Mathf.InverseLerp(WateredTime.timeInDays, dryTime.timeInDays, TimeData.currentTime.timeInDays);
    }

    void OnBecameInvisible()
    {
        enabled = false;
    }

    void Update()
    {
        if (active && soil)
            ChangeSoilMaterial();
    }

    //Wet or Dry Shader dependent on if the soil has water,a value lerps between two materials dependent on state of the soil

    public void ChangeSoilMaterial()
    {
        // Throttles material updates to once every soilChangeRate seconds.
        if (!soil || Time.time < nextSoildChange)
            return;

        nextSoildChange = Time.time + soilChangeRate;

        // Moves at most materialChangeSpeed per update, so soil colour changes gradually.
        water = Mathf.MoveTowards(water, targetWater, materialChangeSpeed);
        // The curve remaps wetness before blending between the dry and wet materials.
        var t = dryCurve.Evaluate(water);

        var col = Color.Lerp(unWatered.color, watered.color, t);

        var color = new KeyValuePair<string, Color>("_Color", col);

        var metallic = new KeyValuePair<string, float>("_Metallic", Mathf.Lerp(unWatered.GetFloat("_Metallic"), watered.GetFloat("_Metallic"), t));

        var smoothness = new KeyValuePair<string, float>("_Smoothness", Mathf.Lerp(unWatered.GetFloat("_Smoothness"), watered.GetFloat("_Smoothness"), t));

        // Material changes are applied only when soilHighlight is set.
        if (!soilHighlight)
            return;

        soilHighlight.ChangeMaterialColour(soil, ref color);
        soilHighlight.ChangeMaterialProperty(soil, ref metallic, ref smoothness);
    }

    public void OnWaterSoil(GameObject go)
    {
        if (!soil) return;

        // make sure it should be wet
        if (soil && go == soil.gameObject || go == gameObject)
            WateredTime = TimeData.currentTime;
    }

    void OnTowerActivate(WaterTower tower)
    {
    }

    #region Planting/Harvesting
    public void PlantAll(Plant p, Scriptable_Resource r, bool playEffects)
    {
        StartCoroutine(PlantAllSequence(p, r, playEffects));
    }

    IEnumerator PlantAllSequence(Plant p, Scriptable_Resource r, bool playEffects)
    {
        foreach (var z in plantZones)
        {

            var c = new Cost();
            c.resource = r;
            c.amount = 1;

            // Stops on the first zone that can't be paid for; the rest stay empty.
            if (!Player_ResourceManager.Instance.CanPurchase(c)) break;

            // Occupied zones are skipped and cost nothing.
            if (z.plant == null)
            {
                z.PlantCrop(z.transform, p, playEffects);
                Player_ResourceManager.Instance.RemoveResource(c.resource, c.amount, true, true);

                //Implimenting stats
                EventHandler.OnAddStat(r.itemName.ToString(), 1, StatsManager._instance.CropPrefix);
                EventHandler.OnAddStat("Total Crops Planted", 1);
                // Spaces out plantings by 0.1 seconds.
                yield return new WaitForSeconds(0.1f);
            }
        }
    }

    public void RefundAllZones()
    {
        foreach (var z in plantZones)
            z.HarvestCrop(z.transform);
    }

    public void EnablePlantZones(bool state)
    {
        foreach (var pz in plantZones)
            pz.gameObject.SetActive(state);
    }

    #endregion

    #region Watering
    void OnWaterTowerPlaced(WaterTower tower)
    {
        // Keeps the first tower in range and then swaps placement listening for removal listening.
        if (waterTower) return;

        if (Vector3.Distance(transform.position, tower.transform.position) <= IrrigationManager.connectionRange)
        {
            waterTower = tower;
            EventHandler.TowerPlaced -= OnWaterTowerPlaced;
            EventHandler.TowerRemoved += OnWaterTowerRemoved;
        }
    }

    void OnWaterTowerRemoved(WaterTower tower)
    {
        // if removed tower isn't my tower, skip this
        if (waterTower != null && waterTower != tower) return;

        EventHandler.TowerPlaced -= OnWaterTowerPlaced;
        EventHandler.TowerRemoved -= OnWaterTowerRemoved;
        waterTower = null;

        // check if another tower that is in range should be my water tower
        var connectedTowers = IrrigationManager.GetTowersInRange(transform, true);
        if (connectedTowers.Count > 0)
        {
            // GetTowersInRange with returnFirst gives at most one tower, the first in set order.
            waterTower = connectedTowers[0];
            EventHandler.TowerRemoved += OnWaterTowerRemoved;
        }
        else
            EventHandler.TowerPlaced += OnWaterTowerPlaced;
    }

    public bool IsDry()
    {
        // no retention
        if (baseWaterRetention == TimeData.zero || waterTower && waterTower.waterLevel > 0)
            return false;

        return TimeData.currentTime > dryTime;
    }

    void SearchForFilledWaterTower()
    {
        // if I have a potentially dry tower, try find a new one
        EventHandler.TowerPlaced -= OnWaterTowerPlaced;
        if (waterTower && waterTower.waterLevel > 0)
            return;

        // check to see if a filled tower exists
        var tower = IrrigationManager.GetFirstTowerInRange(xform);
        if (tower != null && tower.waterLevel > 0)
            waterTower = tower;
        else
            EventHandler.TowerPlaced += OnWaterTowerPlaced;
    }
    #endregion

    #region Saving/Loading Logic
    void LoadPlant(PlantSaveData pData)
    {
        StartCoroutine(LoadPlantDelayed(pData));
    }
    
    IEnumerator LoadPlantDelayed(PlantSaveData pData)
    {
        //Every plant gets "Loaded" at the same time, we have to wait a frame to make sure that each one is correct, otherwise some will end loaded multi 
        yield return null;
        // Every plot gets every plant record; only the plot at the saved position acts on it.
        if (new Vector3(pData.x, pData.y, pData.z) != transform.position)
            yield break;

        var crop = PlantManager.GetCropByName(pData.plantName);

        foreach (var z in plantZones)
        {
            // if this is the zone that has a crop, plant in that zone
            if (z.name == pData.zoneName)
            {
                z.PlantCrop(z.transform, crop, false);
                z.plant.Load(pData);
                break;
            }
        }
    }
    
    void SaveWaterLevel()
    {
        SerializableVector3 pos = new SerializableVector3(transform.position);
        // Keyed by world position, so two plots at the same spot share one entry.
        if (SaveManager.playerCrops.farmPlotWaterTimes.ContainsKey(pos))
            SaveManager.playerCrops.farmPlotWaterTimes[pos] = WateredTime;
        else
            SaveManager.playerCrops.farmPlotWaterTimes.Add(pos, WateredTime);
    }
        
    void LoadWaterlevel()
    {
        SerializableVector3 pos = new SerializableVector3(transform.position);

        // No saved entries leaves the watering time as it is.
        if (SaveManager.playerCrops.farmPlotWaterTimes == null || SaveManager.playerCrops.farmPlotWaterTimes.Count == 0)
            return;
            
        if (SaveManager.playerCrops.farmPlotWaterTimes.ContainsKey(pos))
        {
            WateredTime = SaveManager.playerCrops.farmPlotWaterTimes[pos];
            // Recomputes wetness at once so the soil shows the loaded state without fading.
            water = Mathf.InverseLerp(WateredTime.timeInDays, dryTime.timeInDays, TimeData.currentTime.timeInDays);
        }
    }
    #endregion
}
