/*
 * Marks a water area where fishing can happen, picks a fishing pattern for it, and counts down its
 * fish. Each enabled zone subscribes to a static check event. A caller raises it with the collider
 * its line hit, and only the owning zone answers. A lake zone writes itself into the ref, while an
 * ocean zone sets the static currentOceanZone instead. Lake zones lose a fish per
 * ReduceAvailableFish call. When they run out, they shut their collider and particles, then
 * deactivate themselves after a delay.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Minigame.Fishing
{
    public class FishingZone : MonoBehaviour
    {
        /// <summary>
        /// Every enabled zone receives the check. Only the zone that owns the collider (on itself
        /// or as its fishing collider) responds, writing itself back through the ref.
        /// </summary>
        public delegate void FishingZoneCheckHandler(Collider col, ref FishingZone zone);
        public static event FishingZoneCheckHandler FishingZoneCheck;

        public static void OnFishingZoneCheck(Collider col, ref FishingZone zone)
        {
            FishingZoneCheck?.Invoke(col, ref zone);
        }

        [SerializeField] private List<FishingPatternRewardGroup> patternRewards = new List<FishingPatternRewardGroup>();

        public List<FishingPatternRewardGroup> PatternRewards
        {
            get
            {
                return patternRewards;
            }
            private set
            {
                patternRewards = value;
            }
        }

        /// <summary>
        /// Filled and emptied by OnEnable and OnDisable, so it lists only active ocean zones.
        /// </summary>
        public static List<FishingZone> oceanZones = new List<FishingZone>();
        public bool isOcean;
        public static FishingZone currentOceanZone = null;
        public Vector2Int fishRange = new Vector2Int(4, 8);

        public int currentFish;

        [SerializeField] private TimeData lifeTime = new TimeData(0, 0, 0, 5f);

        [SerializeField] private RandomlySpawnedResource randomResource;

        [SerializeField] private Collider fishingCollider;

        [SerializeField] private ParticleSystem[] fishParticles;

        private void Awake()
        {
            // This replaces any serialized value, and leaves null when the object has no such
            // component.
            TryGetComponent(out randomResource);
            SetFishZoneCollider();
        }

        private void OnEnable()
        {
            if(isOcean)
                oceanZones.Add(this);

            FishingZoneCheck += CheckIfZoneIsHit;

            // The int overload of Random.Range excludes its upper bound, so the +1 makes
            // fishRange.y possible. The default gives 4 to 8 fish.
            currentFish = Random.Range(fishRange.x, fishRange.y + 1);
            // Re-enabling restores the collider and particles that DisableZoneWithVisuals turned
            // off.
            EnableZone();
        }

        private void OnDisable()
        {
            if(isOcean)
            {
                if(oceanZones.Contains(this))
                    oceanZones.Remove(this);
            }

            // Without unsubscribing, a deactivated zone would still answer checks.
            FishingZoneCheck -= CheckIfZoneIsHit;
        }

        private void SetFishZoneCollider()
        {
            // A serialized collider wins. Otherwise the first trigger on the Water layer is used,
            // searching this object and then its children.
            if(fishingCollider)
                return;

            foreach(var col in GetComponentsInChildren<Collider>())
            {
                if(col.gameObject.layer == LayerMask.NameToLayer("Water") && col.isTrigger)
                {
                    fishingCollider = col;
                    return;
                }
            }

            Debug.LogWarningFormat("Fishing Zone '{0}' has no collider on itself or children that is a trigger and on the 'Water' Layer", name);
        }

        /// <summary>
        /// Weighted pick by Chance. For example, with chances 50 and 30 the total is 80 and the
        /// roll is 0 to 80 inclusive. A roll of 0 to 50 gives the first group, and 51 to 80 gives
        /// the second. If all chances are 0, the roll is 0 and the first group wins.
        /// </summary>
        public FishingPatternRewardGroup GetRandomPatternRewardGroup()
        {
            if(PatternRewards.Count <= 0)
                return null;

            int cumulativeFrequency = 0;
            foreach(var patternReward in PatternRewards)
                cumulativeFrequency += patternReward.Chance;

            int result = Random.Range(0, cumulativeFrequency + 1);
            int runningTotal = 0;
            foreach(var patternReward in PatternRewards)
            {
                runningTotal += patternReward.Chance;
                if(result <= runningTotal)
                    return patternReward;
            }

            return PatternRewards[Random.Range(0, PatternRewards.Count)];
        }

        private void CheckIfZoneIsHit(Collider col, ref FishingZone zone)
        {
            // A hit counts if it is on the fishing collider or on a collider attached to this
            // zone's own GameObject.
            if(col != fishingCollider && col.gameObject != gameObject)
                return;

            if(isOcean)
                currentOceanZone = this;
            else
                zone = this;
        }

        public void ReduceAvailableFish()
        {
            // Ocean zones never run out of fish.
            if(isOcean)
                return;

            currentFish--;

            if(currentFish <= 0)
                DisableZoneWithVisuals();
        }

        private void EnableZone()
        {
            fishingCollider.enabled = true;
            foreach(var p in fishParticles)
                p.Play();
        }

        private void DisableZoneWithVisuals()
        {
            Debug.Log("Disabling Zone");
            randomResource.OnDeath();

            fishingCollider.enabled = false;
            foreach(var p in fishParticles)
                p.Stop();

            // The collider and particles are already off. The object stays active for 25 seconds
            // before DelayedDeactivation hides it, which also triggers OnDisable.
            Invoke("DelayedDeactivation", 25f);
        }

        private void DelayedDeactivation()
        {
            gameObject.SetActive(false);
        }

        public Vector3 GetSurfacePosition(Vector3 initialPosition)
        {
            if(isOcean)
                return initialPosition;

            // The zone's own trigger is switched off during the cast so the ray cannot stop on it.
            // The ray starts 10 units above the zone and travels 15 units, reaching 5 units below.
            // It tests only Water-layer colliders, including triggers. A hit keeps the zone's x
            // and z and takes the hit's height. A miss returns initialPosition unchanged.
            fishingCollider.enabled = false;

            var ray = new Ray(transform.position + (Vector3.up * 10f), Vector3.down);
            RaycastHit hit;

            var surfacePosition = initialPosition;

            if(Physics.Raycast(ray, out hit, 15f, 1 << LayerMask.NameToLayer("Water"), QueryTriggerInteraction.Collide))
                surfacePosition = new Vector3(transform.position.x, hit.point.y, transform.position.z);

            fishingCollider.enabled = true;

            return surfacePosition;
        }
    }
}
