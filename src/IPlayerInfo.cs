/*
 * Status effects reach player state here: hunger has a setter, but the three multipliers expose
 * only getters, so an effect cannot assign them directly.
 */
using Flow.StatusEffects;

/// <summary>
/// Player values and modifier lists that status effects read and change.
/// </summary>
public interface IPlayerInfo
{
    float hunger { get; set; }

    float damageMultiplier { get; }

    float movementSpeedMultiplier { get; }

    float attackSpeedMultiplier { get; }

    /// <summary>
    /// Each effect kind has an Add and Remove pair typed to its class, so a new kind needs a new
    /// pair here and in every implementer.
    /// </summary>
    void AddMovementSpeedEffect(MovementSpeedEffect effect);

    void RemoveMovementSpeedEffect(MovementSpeedEffect effect);

    void AddAttackSpeedEffect(AttackSpeedEffect effect);

    void RemoveAttackSpeedEffect(AttackSpeedEffect effect);

    void AddDamageEffect(DamageEffect effect);

    void RemoveDamageEffect(DamageEffect effect);

    void AddFreezeEffect(FreezeEffect effect);

    void RemoveFreezeEffect(FreezeEffect effect);

    void AddCriticalHitMultiplierEffect(CriticalHitMultiplierEffect effect);

    void RemoveCriticalHitMultiplierEffect(CriticalHitMultiplierEffect effect);
}
