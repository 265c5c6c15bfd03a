/// <summary>
/// Combat music state; Passive is another name for OutOfEncounter.
/// </summary>
public enum EncounterState
{
    OutOfEncounter,
    Passive = OutOfEncounter,
    InCombat
}
