/// <summary>
/// Saved state of one fishing zone, keyed by a position vector, with its remaining amount and
/// respawn time.
/// </summary>
public struct FishingZoneSaveData
{
    public SerializableVector3 ID;
    public int remainingAmount;
    public TimeData respawnTime;

    public FishingZoneSaveData(SerializableVector3 id, int amount, TimeData respawn)
    {
        ID = id;
        remainingAmount = amount;
        respawnTime = respawn;
    }
}
