/// <summary>
/// Phase of an attack, read from the colour of the attack's phase gradient; None means no colour matched.
/// </summary>
public enum AttackPhases
{
    None,
    Inactive,
    Active,
    Crit,
    Queue,
    Secondary,
    Tertiary,
    MaxCharge,
    Shoot,
    SpawnProjectile,
    End
}
