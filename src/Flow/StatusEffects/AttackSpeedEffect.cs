/*
 * Defines a timed status effect that changes a player's attack speed by a whole-number percent,
 * together with the serializable descriptor that configures it. The effect reads its percent from
 * the descriptor. It registers itself with the assigned playerInfo when it begins and unregisters
 * when it ends.
 */
using System;
using UnityEngine;

namespace Flow.StatusEffects {
  public class AttackSpeedEffect : TimedEffect, IPlayerInfoEffect {
    public IPlayerInfo playerInfo { get; set; }
    AttackSpeedEffectDescriptor descriptor;
    internal int Modifier {
      get {
        return descriptor.Modifier;
      }
    }
    public AttackSpeedEffect(AttackSpeedEffectDescriptor desc) : base(desc) {
      descriptor = desc;
    }

    public override void OnBegin() {
      // Returning early while already active keeps a repeated OnBegin from running the base logic
      // or registering the effect a second time.
      if (IsActive) return;
      base.OnBegin();
      // Apply effect: Need to access the player info for attack speed
      playerInfo.AddAttackSpeedEffect(this);
    }

    public override void OnEnd() {
      if (!IsActive) return;
      base.OnEnd();
      // Remove effect: Need to access the player info for attack speed
      playerInfo.RemoveAttackSpeedEffect(this);
    }

    public override string ToDebugString() {
      if (Duration > 0) {
        // The format always shows a sign. A Modifier of 10 with 2.5s left prints "+10% for 2.5s"
        // after the type name, -10 prints "-10%", and 0 prints "0%".
        return string.Format("{0}: {1:+#0;-#0;0}% for {2:#0.0}s", TypeName, Modifier, Duration - Elapsed);
      }
      else {
        return string.Format("{0}: {1:+#0;-#0;0}%", TypeName, Modifier);
      }
    }

    public override string ToString() {
      return string.Format("{0:+#0;-#0;0}%", Modifier);
    }

  }

  [Serializable]
  [InstanceType(typeof(AttackSpeedEffect))]
  public class AttackSpeedEffectDescriptor : TimedEffectDescriptor {
    public int Modifier {
      get { return modifier; }
      set { modifier = value; }
    }

    [SerializeField]
    [Tooltip("The attack speed boost/drop in terms of percent of the base attack speed")]
    private int modifier = 10;

    public AttackSpeedEffectDescriptor() {
      Name = "Attack Speed";
    }
  }
}
