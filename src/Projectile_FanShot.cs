/*
 * Spawns a fan of arrow projectiles as soon as it is enabled, then removes itself after lifeTime
 * seconds. The spawner stays kinematic with zero speed; Fire spreads shotsInSpread copies of
 * arrowProjectile across spreadAngle degrees around local forward, each given this object's
 * damage, ignorePlayer flag and source weapon.
 */
using UnityEngine;

public class Projectile_FanShot : Projectile
{
    [Header("Fan settings")]
    public uint spreadAngle = 30;
    public uint shotsInSpread = 3;
    public float spreadPerShot;
    public float halfSpread;

    public Projectile arrowProjectile;

    protected override void OnEnable()
    {
        speed = 0;
        if (!RB) RB = GetComponent<Rigidbody>();
        RB.isKinematic = true;
        Fire();
        Invoke("DestroyArrow", lifeTime);

    }

    private void Fire()
    {
        // With spreadAngle 30 and 3 shots: spreadPerShot 10, halfSpread 15, so the angles are 80,
        // 90 and 100 degrees; 90 maps to (0, 0, 1), local forward, before TransformDirection.
        spreadPerShot = (float)spreadAngle / shotsInSpread;
        halfSpread = spreadAngle / 2;

        for (uint i = 0; i < shotsInSpread; i++)
        {
            float angle = (90 - halfSpread + spreadPerShot * i + halfSpread / shotsInSpread) * Mathf.Deg2Rad;

            Vector3 dir = new(Mathf.Cos(angle), 0, Mathf.Sin(angle));
            dir = transform.TransformDirection(dir);

            Projectile currentArrow = Instantiate(arrowProjectile, transform.position, Quaternion.LookRotation(dir));
            currentArrow.damage = DMG;
            currentArrow.gameObject.SetActive(true);
            currentArrow.Fire(ignorePlayer, sourceWeapon);
        }
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;


        spreadPerShot = (float)spreadAngle / shotsInSpread;
        halfSpread = spreadAngle / 2;


        Gizmos.color = Color.red;
        // Red rays mark the two edges of the spread, blue rays each shot's direction.
        for (uint i = 0; i < 2; i++)
        {
            float angle = (90 - halfSpread + spreadAngle * i) * Mathf.Deg2Rad;

            Vector3 dir = new(Mathf.Cos(angle), 0, Mathf.Sin(angle));
            dir = transform.TransformDirection(dir);
            Gizmos.DrawRay(transform.position, dir * 4);
        }


        Gizmos.color = Color.blue;
        for (int i = 0; i < shotsInSpread; i++)
        {
            float angle = (90 - halfSpread + spreadPerShot * i + halfSpread / shotsInSpread) * Mathf.Deg2Rad;

            Vector3 dir = new(Mathf.Cos(angle), 0, Mathf.Sin(angle));
            dir = transform.TransformDirection(dir);
            Gizmos.DrawRay(transform.position, dir * 2);
        }


    }
}
