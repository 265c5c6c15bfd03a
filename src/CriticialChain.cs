/*
 * Asset bundling crit indicator and success effects with a crit sound ID.
 */
using UnityEngine;
using Stem;

[CreateAssetMenu(menuName = "CriticalChain FX")]
public class CriticialChain : ScriptableObject
{
    public CritIndicator critIndicator;
    public ParticleSystem critSuccess;

    [SoundID]
    public ID critSound = ID.None;
}
