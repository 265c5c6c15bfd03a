/*
 * Turns a weapon into a watering can whose swings spend water and whose trigger contacts raise a
 * watering event instead of damage. Water is stored as whole charges clamped between zero and
 * maxWater; the PlayerInWater event refills it, and HasAttack refuses attacks once the can is
 * empty. While enabled it also answers WaterTower requests with itself.
 */
using UnityEngine;
using Stem;

public class WateringCan : Weapon
{

    [Header("Watering")]
    [SerializeField]
    private int _currentWater;
    public int maxWater;
    public Transform spout;

    [Header("Cosmetics")]
    public GameObject wCanMesh;
    public ParticleSystem waterEffect;

    [Header("Audio")]
    [SoundID]
    public ID wateringSound;
    [SoundID]
    public ID fillSound;

    public int chargesOnUse = 1;



    public int currentWater { get => _currentWater; set => _currentWater = Mathf.Clamp(value, 0, maxWater); }



    /// <summary>
    /// The float cast keeps the fraction, e.g. 3 of 5 charges gives 0.6 instead of 0.
    /// </summary>
    public override float SecondaryCoolDown => (float)currentWater / maxWater;

    protected override void OnEnable()
    {
        base.OnEnable();
        EventHandler.PlayerInWater += FillCan;
        WaterTower.RequestWateringCan += OnRequestWateringCan;
       
    }
    protected override void OnDisable()
    {
        EventHandler.PlayerInWater -= FillCan;
        WaterTower.RequestWateringCan -= OnRequestWateringCan;
       
    }

    private WateringCan OnRequestWateringCan()
    {
        return this;
    }

    public override void StartAttack()
    {
        base.StartAttack();
        currentWater -= chargesOnUse;

    }
    public void FillCan()
    {
        // Already full: return without playing the fill sound.
        if(currentWater == maxWater)
        {
            return;
        }
        SoundManager.Play(fillSound);
        currentWater = maxWater;
    }

    protected override void OnTriggerEnter(Collider other)
    {

        EventHandler.OnWaterSoil(other.gameObject);

    }

    public override void EnableSwingCosmetics(bool enable)
    {
        if (enable)
        {
            SoundManager.Play(wateringSound);
            waterEffect.Play();
        }
        else waterEffect.Stop();
    }

    public override bool HasAttack(AttackType type)
    {
        var hasAttack = base.HasAttack(type);

        // Only an attack the base weapon allows can be refused here, and the notification shows
        // only then.
        if(currentWater == 0 & hasAttack)
        {
            InventoryUI.Instance.CreateNotification("Watering can is empty");
            return false;
        }
        return hasAttack;
    }
}
