/*
 * Keeps one slot UI for each active status effect by listening to the added and removed events.
 * Each added effect gets a new slot instantiated under this transform, and the slot is stored on
 * the effect so removal can destroy it.
 */
using UnityEngine;

using Flow;
using Flow.StatusEffects;

public class StatusEffectSlots : MonoBehaviour
{
    public StatusEffectSlot slotPrefab;

    void Start()
    {
        Subscribe();
    }

    private void OnDestroy()
    {
        Unsubscribe();
    }

    private void Subscribe()
    {
        EventHandler.StatusEffectAdded += AddStatusEffect;
        EventHandler.StatusEffectRemoved += RemoveStatusEffect;
    }

    private void Unsubscribe()
    {
        EventHandler.StatusEffectAdded -= AddStatusEffect;
        EventHandler.StatusEffectRemoved -= RemoveStatusEffect;
    }

    private void AddStatusEffect(StatusEffect statusEffect)
    {
        StatusEffectSlot newSlot = Instantiate(slotPrefab, transform);
        newSlot.SetStatusEffect(statusEffect);
        statusEffect.slot = newSlot;
    }

    private void RemoveStatusEffect(StatusEffect statusEffect)
    {
        // Skipped when the effect has no slot or its slot is already destroyed, because a
        // destroyed Unity object tests false.
        if (statusEffect.slot)
        {
            Destroy(statusEffect.slot.gameObject);
            statusEffect.slot = null;
        }
    }
}
