using UnityEngine;

/// <summary>
/// Projectile spawned by an attack: spawned, set up with its hit mask and hit data, then fired.
/// </summary>
public interface IProjectile
{
    Hitbox HitBox { get; set; }

    void Spawn();

    void Fire();

    void SetUp(LayerMask hitMask, HitInformation enter, HitInformation stay);
}
