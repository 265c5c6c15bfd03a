/*
 * A ScriptableObject asset whose only data is an array of Cost entries.
 */
using Stem;
using UnityEngine;

public class UpgradeItem : ScriptableObject
{
    public Cost[] cost;
}
