/// <summary>
/// Something with Health that can veto, react to and finish hits.
/// </summary>
public interface IKillable
{
    bool PreHitChecks(ref HitInformation info);

    void Hit(HitInformation info);

    void Die(HitInformation info = null);
}
