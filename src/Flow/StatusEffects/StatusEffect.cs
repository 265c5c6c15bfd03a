using System;
using System.Collections.Generic;
using UnityEngine;
using System.Reflection;

namespace Flow.StatusEffects
{
    /// <summary>
    /// Defines an effect for any GameObject with a Health object.
    /// Note that this StatusEffect instance uses the GameObject attached with the Health instance as the reciever.
    /// </summary>
    public class StatusEffect
    {
        /// <summary>
        /// Given to every created effect that implements IPlayerInfoEffect; it must be set before
        /// OnBegin.
        /// </summary>
        internal IPlayerInfo playerInfo { get; set; }
        /// <summary>
        /// Given to IHealthEffect instances at creation time.
        /// </summary>
        internal Health health;

        internal StatusEffectDescriptor descriptor;
        internal List<IEffect> effectInstances;
        internal StatusEffectSlot slot;
        /// <summary>
        /// The longest duration among the effects, or zero if any effect has no timer, which means
        /// infinite.
        /// </summary>
        internal float duration { get; private set; }

        /// <summary>
        /// Elapsed time, the maximum elapsed time of all timed effects
        /// </summary>
        internal float elapsed
        {
            // Only timed effects count, so a status made only of untimed effects reports zero
            // elapsed.
            get
            {
                // An ended status (its list cleared by OnEnd) counts as fully elapsed.
                if (this.effectInstances == null)
                    return this.duration;
                float max = 0;
                foreach (var effect in this.effectInstances)
                    if (effect is TimedEffect timed)
                        max = Mathf.Max(max, timed.Elapsed);
                return max;
            }
        }


        /// <summary>
        /// Effect is beginning
        /// </summary>
        /// <param name="desc">the effect descriptor</param>
        /// 
        public void OnBegin(StatusEffectDescriptor desc)
        {
            // The descriptor is kept so the status can be traced back to its data.
            this.descriptor = desc;   // keep pointer to the descriptor

            // instantiate all the effect descriptors and create effect instances with them
            object[] ctorParams = new object[1];
            // The duration is reset so a reused StatusEffect does not keep the previous maximum.
            this.duration = 0f;
            bool noTimers = false;
            // Descriptors without an InstanceType attribute, or whose type is not an IEffect, are
            // skipped, so the list can be shorter than the array.
            this.effectInstances = new List<IEffect>(this.descriptor.effects.Length);
            foreach (var effectDesc in this.descriptor.effects)
            {
                Type instanceType = this.GetInstanceType(effectDesc.GetType());
                if (instanceType != null)
                {
                    ctorParams[0] = effectDesc;
                    // One shared argument array is reused for each reflective constructor call.
                    if (Activator.CreateInstance(instanceType, ctorParams) is IEffect newEffect)
                    {
                        // initialize a health reference if the effect instance supports it
                        if (newEffect is IHealthEffect healthEffect)
                            healthEffect.health = this.health;
                        if (newEffect is IPlayerInfoEffect playerInfoEffect)
                        {
                            playerInfoEffect.playerInfo = this.playerInfo;
                        }
                        // Player effects always get the Player singleton, not a reference supplied
                        // through this status.
                        if (newEffect is IPlayerEffect playerEffect)
                            playerEffect.player = Player.Instance;

                        // and finally determine an overall effect duration (the max duration)
                        // which is needed to know when to remove the effect from the slot
                        if (newEffect is TimedEffect timedEffect)
                        {
                            // A single effect with zero duration makes the whole status infinite,
                            // even if others are timed.
                            noTimers |= timedEffect.Duration == 0f;
                            // For example, effects of 3 seconds and 5 seconds give a duration of
                            // 5.
                            this.duration = Mathf.Max(this.duration, timedEffect.Duration);
                        }
                        else
                            noTimers = true;

                        this.effectInstances.Add(newEffect);
                        // Each effect begins right after it is set up, so its references are in
                        // place before OnBegin runs.
                        newEffect.OnBegin();
                    }
                }
            }
            if (noTimers)
                this.duration = 0;   // no timers or undefined timers means infinite duration

            // The added event fires only after every effect has begun.
            EventHandler.OnStatusEffectAdded(this);

        }

        /// <summary>
        /// Effect is done
        /// </summary>
        public void OnEnd()
        {
            // Effects already ended are skipped, so none is ended twice.
            foreach (IEffect effect in this.effectInstances)
                if (effect.IsActive)
                    effect.OnEnd();
            EventHandler.OnStatusEffectRemoved(this);
            // Clearing the list makes a later Apply or OnDeath see a count of zero without
            // throwing.
            this.effectInstances = null;
        }


        /// <summary>
        /// Calls effects in consecutive order.
        /// </summary>
        /// <param name="time">Delta time</param>
        /// <returns>True if at least on effect was active this frame</returns>
        /// 
        public bool Apply(float time)
        {
            int count = 0;
            // Walking the list backwards lets expired effects be removed in place without skipping
            // entries; a null list yields no pass at all.
            for (int i = this.effectInstances?.Count - 1 ?? -1; i >= 0; i--)
            {
                IEffect effect = this.effectInstances[i];
                if (effect.Apply(time))
                    count++;
                else
                {
                    // The effect is ended before it is removed, so its player changes are undone.
                    effect.OnEnd();
                    this.effectInstances.RemoveAt(i);
                }
            }
             
            // False means every effect has expired, so the caller can end the status.
            return count > 0;
        }
        
        /// <summary>
        /// Apply death to effect instances.
        /// </summary>
        /// <returns>True if effect is still active after death, effect might remain active after death according to descructor declaration</returns>
        /// 
        public bool OnDeath()
        {
            // Walks backwards for safe removal; effects kept after death stay in the list.
            for (int i = this.effectInstances?.Count - 1 ?? -1; i >= 0; i--)
            {
                IEffect effect = this.effectInstances[i];
                if (effect.DestroyOnDeath)
                {
                    effect.OnEnd();
                    this.effectInstances.RemoveAt(i);
                }
            }
            // Returns false if the list is null or empty.
            return this.effectInstances?.Count > 0;
        }


        private Type GetInstanceType(Type type)
        {
            // Inherited attributes are included, so a descriptor subclass without its own
            // attribute builds its base's effect.
            if (Attribute.GetCustomAttribute(type, typeof(InstanceTypeAttribute), true) is InstanceTypeAttribute attrib)
                return attrib.Type;
            return null;
        }
    }
}
