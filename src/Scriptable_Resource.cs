/*
 * Asset describing one resource type: stack sizes, description, icons, sounds, spawn prefab, buy
 * and sell prices, burn values for use as fuel, refining values and a status effect.
 */
using Flow;
using Flow.StatusEffects;
using TMPro;
using UnityEngine;

[CreateAssetMenu(fileName = "New Resource", menuName = "Resource")]
public class Scriptable_Resource : ScriptableObject
{
    [Header("Generic Variables")]
    public ResourceTypes itemName;
    public int stackAmount = 10;
    public int maxStackAmount = 200;
    [TextArea]
    public string description;
    public Sprite icon; // item icon
    public ResourceColor color;

    public Sprite notificationSprite;

    public TMP_SpriteAsset tmpIcon;

    public AudioClip useSound;

    public GameObject spawnPrefab;

    public float sellPrice;

    public float buyPrice;

    public ItemProfile itemProfile;

    public int slotStackAmount;


    public int burnStackAmount = 10;
    public float burnTime;
    public float burnSpeed;

    /// <summary>
    /// Points at another Scriptable_Resource, so resources can form a refining chain.
    /// </summary>
    public Scriptable_Resource refinesTo;

    public int refiningBonusChance = 10;

    public int refiningOutputAmount = 10;


    public StatusEffectDescriptor statusEffect;

}
