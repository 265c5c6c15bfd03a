/*
 * Keeps the active status effects on this object, ticks each one every frame, and ends and removes
 * it once it reports it is finished. Add replaces any effect with the same descriptor, and each
 * new effect is given this object's Health and IPlayerInfo components. OnDeath lets each effect
 * decide whether it outlives death.
 */
using System.Collections.Generic;
using UnityEngine;

public class StatusEffectProcessor : MonoBehaviour
{
    internal List<Flow.StatusEffects.StatusEffect> effects = new List<Flow.StatusEffects.StatusEffect>();

    private Health _health = null;
    /// <summary>
    /// Looked up on first use and cached; while no Health component is found, the null check
    /// repeats the lookup on each access.
    /// </summary>
    private Health health
    {
        get
        {
            if(_health == null)
            {
                _health = GetComponent<Health>();
            }
            return _health;
        }
    }

    private IPlayerInfo _playerInfo = null;
    private IPlayerInfo playerInfo
    {
        get
        {
            if(_playerInfo == null)
            {
                _playerInfo = GetComponent<IPlayerInfo>();
            }
            return _playerInfo;
        }
    }

    private void Update()
    {
        // Walks backwards so RemoveAt does not shift entries still to be visited.
        for(int i = effects.Count - 1; i >= 0; --i)
        {
            Flow.StatusEffects.StatusEffect effect = effects[i];
            // Apply takes the frame's elapsed seconds and returns false when the effect is over;
            // null entries are skipped.
            if(effect != null && !effect.Apply(Time.deltaTime))
            {
                effect.OnEnd();
                effects.RemoveAt(i);
            }
        }
    }

    public void Add(Flow.StatusEffects.StatusEffectDescriptor descriptor)
    {
        if(descriptor != null)
        {
            // Ending any earlier effect with this descriptor first means re-adding restarts it
            // rather than stacking it.
            Remove(descriptor);
            Flow.StatusEffects.StatusEffect se = new Flow.StatusEffects.StatusEffect() { playerInfo = playerInfo, health = health };
            se.OnBegin(descriptor);
            effects.Add(se);
        }
    }

    public void Remove(Flow.StatusEffects.StatusEffectDescriptor descriptor)
    {
        if (descriptor != null)
        {
            for (int i = effects.Count - 1; i >= 0; --i)
            {
                Flow.StatusEffects.StatusEffect effect = effects[i];
                if(effect.descriptor == descriptor)
                {
                    effect.OnEnd();
                    effects.RemoveAt(i);
                }
            }
        }
    }

    public void OnDeath()
    {
        for (int i = effects.Count - 1; i >= 0; --i)
        {
            Flow.StatusEffects.StatusEffect effect = effects[i];
            // Effects returning false end with their owner's death; the rest stay in the list.
            if (!effect.OnDeath())
            {
                effect.OnEnd();
                effects.RemoveAt(i);
            }
        }
    }
}
