/*
 * Fires arrowAmount arrows one after another from its own position and rotation, fireInterval
 * seconds apart, then destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Projectile_RapidFire : Projectile
{
    [Header("Rapid Fire")]
    public int arrowAmount = 2;
    public float fireInterval = 0.25f;
    public Projectile arrowProjectile;

    float nextFire;



    protected override void OnEnable()
    {
        speed = 0;
        if (!RB) RB = GetComponent<Rigidbody>();
        RB.isKinematic = true;
        StartCoroutine(FireArrows());
        
    }

    IEnumerator FireArrows()
    {
        for (var i = 0; i < arrowAmount; i++)
        {
            Projectile currentArrow = Instantiate(arrowProjectile, transform.position, transform.rotation);
            currentArrow.damage = DMG;
            currentArrow.gameObject.SetActive(true);
            currentArrow.Fire(ignorePlayer, sourceWeapon);
            yield return new WaitForSeconds(fireInterval);
        }

        // Reached one interval after the last arrow: with 2 arrows at 0.25 s, arrows leave at 0
        // and 0.25 s and the spawner goes at 0.5 s.
        DestroyImmediate(gameObject);
    }
}
