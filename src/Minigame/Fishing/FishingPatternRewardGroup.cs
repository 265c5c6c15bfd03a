/*
 * Holds one weighted entry in a fishing zone's reward table: a pick chance, the fishing pattern to
 * play, how many failures are allowed, and reward tiers. A caller asks for a tier and gets a
 * random resource from that tier.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Minigame.Fishing
{
    [System.Serializable]
    public class FishingPatternRewardGroup
    {
        [SerializeField]
        [Range(0, 100)]
        private int _chance;
        public int Chance => _chance;

        private int _cumulativeFrequency;
        /// <summary>
        /// Adds this group's own chance to the running total stored by SetCumulativeFrequency. For
        /// example, a stored 30 plus a chance of 50 reads as 80.
        /// </summary>
        public int CumulativeFrequency => Chance + _cumulativeFrequency;

        [SerializeField] private FishingPattern pattern;
        public FishingPattern Pattern => pattern;

        [SerializeField] private int _maxFailures;
        public int MaxFailures => _maxFailures;
        /// <summary>
        /// With the default of 3, this reads true.
        /// </summary>
        public bool IsSmallFish => MaxFailures > 1;

        [System.Serializable]
        public class Tier
        {
            public Scriptable_Resource[] rewards = new Scriptable_Resource[1];
        }

        [SerializeField] private List<Tier> tiers;
        public List<Tier> Tiers => tiers;

        public void SetCumulativeFrequency(int cf)
        {
            _cumulativeFrequency = cf;
        }

        public Scriptable_Resource GetReward(int rewardTier)
        {
            // An out-of-range tier is clamped, so with two tiers a request for tier 5 uses tier 1.
            // Within the tier, Random.Range's exclusive upper bound gives each reward an equal
            // chance.
            int tier = Mathf.Clamp(rewardTier, 0, tiers.Count - 1);
            var theseRewards = tiers[tier];
            return theseRewards.rewards[Random.Range(0, theseRewards.rewards.Length)];
        }

        public FishingPatternRewardGroup()
        {
            _chance = 50;
            _maxFailures = 3;
            tiers = new List<Tier>()
            {
                new Tier(),
                new Tier()
            };
        }
    }
}
