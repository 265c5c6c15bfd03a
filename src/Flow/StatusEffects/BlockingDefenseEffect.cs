/*
 * Defines a timed status effect that carries a defense percent read from its descriptor, together
 * with the serializable descriptor. Begin and end only run the base logic behind active-state
 * guards; nothing here registers the effect with playerInfo. The public float modifier field is
 * separate from the descriptor value that Modifier returns.
 */
using System;
using UnityEngine;

namespace Flow.StatusEffects {
  public class BlockingDefenseEffect : TimedEffect, IPlayerInfoEffect {
    public IPlayerInfo playerInfo { get; set; }
    BlockingDefenseEffectDescriptor descriptor;
    internal int Modifier {
      get {
        return descriptor.Modifier;
      }
    }
    public float modifier = 0.1f;
    public BlockingDefenseEffect(BlockingDefenseEffectDescriptor desc) : base(desc) {
      descriptor = desc;
    }

    public override void OnBegin() {
      if (IsActive) return;
      base.OnBegin();
    }

    public override void OnEnd() {
      if (!IsActive) return;
      base.OnEnd();
    }

    public override string ToDebugString() {
      if (Duration > 0) {
        // There is no explicit plus sign, so 10 prints "10%", -10 prints "-10%" and 0 prints "0%".
        return string.Format("{0}: {1:#0;-#0;0}% for {2:#0.0}s", TypeName, Modifier, Duration - Elapsed);
      }
      else {
        return string.Format("{0}: {1:#0;-#0;0}%", TypeName, Modifier);
      }
    }

    public override string ToString() {
      return string.Format("{0:#0;-#0;0}%", Modifier);
    }

  }

  [Serializable]
  [InstanceType(typeof(BlockingDefenseEffect))]
  public class BlockingDefenseEffectDescriptor : TimedEffectDescriptor {
    public int Modifier {
      get { return modifier; }
      set { modifier = value; }
    }

    [SerializeField]
    [Tooltip("The active defense boost/drop in terms of percent of the base active defense")]
    private int modifier = 10;

    public BlockingDefenseEffectDescriptor() {
      Name = "Active Blocking";
    }
  }
}
