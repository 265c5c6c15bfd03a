/*
 * Serializable data holders for a fuel slot (its resource, stock, burn state and UI references),
 * for an automatic fuel source with a fixed burn speed, and for a production output with its
 * resource, amounts, bonus percentage, UI and sound. Fuel reads its burn speed and duration from
 * the assigned resource.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Stem;

[Serializable]
public class Fuel
{
    public Scriptable_Resource fuelType;
    public Scriptable_Resource[] fuelTypes = new Scriptable_Resource[] { };
    public bool burning = false;
    public int amount = 0;
    public float curBurnTime = 0;

    public Image imageFill, icon;
    public TextMeshProUGUI text;
    public Toggle_Elements toggle;

    /// <summary>
    /// Returns 0 when no fuel resource is assigned, so callers get a zero rate instead of a null
    /// dereference.
    /// </summary>
    public float burnSpeed
    {
        get
        {
            if (!fuelType)
                return 0f;
            return fuelType.burnSpeed;
        }
    }

    /// <summary>
    /// Uses the same zero fallback as burnSpeed, reading the resource's burnTime instead.
    /// </summary>
    public float duration
    {
        get
        {
            if (!fuelType)
                return 0f;
            return fuelType.burnTime;
        }
    }
}

[Serializable]
public class AutoFuel
{
    public string name = "Wind Power";
    public float burnSpeed = 0.1f;
}

[Serializable]
public class Output
{
    public Scriptable_Resource resource;
    public int outputAmount;
    public int outputBonusPercentage = 40;
    public int curAmount;
    public Image icon;
    public TextMeshProUGUI text;
    public GameObject hoverEffect;
    public Image outline;
    [SoundID]
    public ID sound;
}
