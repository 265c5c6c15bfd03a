/*
 * Weapon effect settings for damage per tick, tick count and stack cap.
 */
using UnityEngine;

public class Bleed : WeaponEffect
{
    [SerializeField]
    protected int dmgPerTick = 1;
    [SerializeField]
    protected int numberOfTicks = 3;
    [SerializeField]
    protected int maxStack = 2;
}
