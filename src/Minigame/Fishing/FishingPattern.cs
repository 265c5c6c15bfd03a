/*
 * Stores an ordered list of timed crits, each with an offset in seconds, a type and a 0 to 100
 * chance of appearing, and hands them out one at a time.
 */
using System;
using UnityEngine;

namespace Minigame.Fishing
{
    [CreateAssetMenu(menuName ="Cheddar/FishingPattern")]
    public class FishingPattern : ScriptableObject
    {
        [SerializeField] private FishingCrit[] crits;

        public int totalCrits => crits.Length;
        public FishingCrit[] Crits => crits;
        public FishingCrit Last => Crits.Length == 0 ? null : Crits[totalCrits - 1];

        /// <summary>
        /// Advances curIndex and returns its crit; past the last crit, or on an empty list, it sets
        /// -1 and returns null. With 3 crits, -1 steps to 0, 1, 2, then -1.
        /// </summary>
        public FishingCrit GetNextCrit(ref int curIndex) 
        {
            curIndex = crits.Length == 0 || curIndex == crits.Length - 1 ? -1 : ++curIndex;
            return curIndex != -1 ? crits[curIndex] : null;
        }

        [Serializable]
        public class FishingCrit
        {
            [SerializeField] private float time;
            [SerializeField] private FishingCritType type;
            [SerializeField] [Range(0, 100)] private int probability;
        
            public float Time => time;
            public FishingCritType Type => type;
            public int Probability => probability;
        }

        public enum FishingCritType
        {
            Good,
            Bad,
            Miss
        }
    }
}
