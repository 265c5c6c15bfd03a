/*
 * Models a shield as a stability pool that absorbs blocked damage, breaks when drained and
 * recharges every frame. AbsorbDamage reduces incoming damage and drains stability while blocking,
 * Recharge refills it at a rate that depends on whether the player is blocking, and Update reports
 * the fill level to the UI. Select and Deselect set and clear the shield on the Player singleton.
 * Parry timing comes from a colour gradient, and parriedObjects keeps each object from being
 * parried twice.
 */
using System.Collections.Generic;
using UnityEngine;
using Flow.StatusEffects;
using Stem;

public class Shield : Equipable
{
	[Range(0.01f, 1.5f)]
	public float speedModifier = 0.8f;

	[Range(-0.5f, 1f)]
	public float passiveReduction = 0.1f;
	[Range(-0.5f, 1f)]
	public float damageReduction = 0.2f;
	[Range(0, 360)]
	public int blockAngle = 180;
	public float stability = 50;
	public float recharge;
	public float blockRecharge;
	public float _curStability;
    [Range(0, 1)]
    private float stabilityNorm;
    public bool broken;
	public float lastHit;
	public float timeToRecharge;


	public ItemProfile profile;
	[SerializeField] private string statusEffectName;
	[SerializeField] private Sprite statusEffectIcon;
	[SerializeReference, SubclassSelector] internal IEffectDescriptor[] effects = new IEffectDescriptor[] { };

	internal StatusEffectDescriptor statusEffect { get; private set; }

	public HitInformation parryDamage;

    [SerializeField]
    public CustomGradient _phases;
	public float parryAnimModifier = 1;

	public AnimationClip parryClip;

	public Color parryActive = Color.green;

	public HashSet<GameObject> parriedObjects = new HashSet<GameObject>();

	public Sprite abilityIcon;


	[SoundID]
	public ID blockSound;
	[SoundID]
	public ID breakSound;
	public float curStability 
	{ 
		get => _curStability;
		// Clamping lets Recharge reach exactly stability, which is when broken clears.
		set => _curStability = Mathf.Clamp(value, 0, stability);
	}
	public float chargeNorm => Mathf.InverseLerp(0f, stability, curStability);

	public override float CoolDown => 1 - chargeNorm;

	public override float SecondaryCoolDown => curStability/stability;



	private void Awake()
	{

		// The status effect descriptor exists only when effects are configured; otherwise
		// statusEffect stays null.
		if (effects.Length != 0)
		{
			statusEffect = new StatusEffectDescriptor()
			{
				name = statusEffectName,
				icon = statusEffectIcon,
				color = UIColorLibrary.weaponSetColors[profile.itemSet],
				effects = effects
			};
		}
	}
	public override void Select(int slot)
	{
		
		base.Select(slot);
		Singleton<Player>.Instance.shield = this;
		EventHandler.OnSecondaryAbility(true, this.profile,slot);
	}

	public override void Deselect()
	{
		
		base.Deselect();
		Singleton<Player>.Instance.shield = null;
		EventHandler.OnSecondaryAbility(false, this.profile,slot);
	}
    private void Update()
    {
        Recharge();
        EventHandler.OnSecondaryAbilityFill(SecondaryCoolDown);
    }

    public void AbsorbDamage(ref HitInformation info, bool blocking = true)
	{
        if (blocking)
        {
			// Blocking with no stability left leaves the damage unchanged.
			if (curStability > 0)
			{
                // Stability drops by the full incoming damage, before reduction: 40 damage with
                // damageReduction 0.2 lets 32 through, shows 8 as blocked and takes 40 stability.
                curStability -= info.DMG;
                float preRedux = info.DMG;
                info.DMG *= 1 - damageReduction;
                var blockedDamage = preRedux - info.DMG;

                UI_HitDamageDisplay.Instance.CreateBlockNumber(Mathf.RoundToInt(blockedDamage), Singleton<Player>.Instance.transform, DamageColor.Normal);


                SoundManager.Play(blockSound);
                if (curStability <= 0)
                {
                    broken = true;
                    SoundManager.Play(breakSound);
                }
            }
            
        }
		else
		{
            float preRedux = info.DMG;
            // A negative passiveReduction raises damage, e.g. -0.5 turns 40 into 60.
            info.DMG *= 1 - passiveReduction;
            var blockedDamage = preRedux - info.DMG;
            UI_HitDamageDisplay.Instance.CreateBlockNumber(Mathf.RoundToInt(blockedDamage), Singleton<Player>.Instance.transform, DamageColor.Normal);
        }

    }

    public override void Recharge()
	{
		// While blocking, blockRecharge applies, otherwise recharge; the amount scales with frame
		// time.
		var rate = PlayerInfo.playerState == States.Blocking ? blockRecharge : recharge;
		curStability += rate * Time.deltaTime;

		if (curStability == stability) broken = false; 
	}
    public override Sprite[] GetAbilityIcons()
    {
        return new Sprite[] {abilityIcon};
    }
    public bool CanBlock()
	{
		return curStability > 0 && !broken;
	}

	public bool InParryFrames(float t)
    {
        // Parry frames are those where the gradient colour at t equals parryActive exactly.
        return _phases.Evaluate(t) == parryActive;
    }

	public void Parry(Health hitObj, HitInformation info)
    {
		// An object already in the set is not hit again while it stays in the set.
		if(parriedObjects.Contains(hitObj.gameObject)) return;
		parriedObjects.Add(hitObj.gameObject);
		hitObj.TakeDamage(info);
    }
}
