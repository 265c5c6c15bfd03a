/*
 * Keeps one serializable record per player of a backpack dropped on death, and restores those
 * records as world pickups. OnPlayerDied builds the record for the local player. It raycasts down
 * from the last stable ground position to place and tilt the pack, and fills it with the resources
 * the player holds beyond the amounts in the active save. GetBackpacks refreshes the remaining
 * time and prunes expired records before handing the dictionary out for saving. SetBackpacks
 * replaces the dictionary and spawns the records for the current scene. Expiry is also checked
 * whenever a pickup becomes visible.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[Serializable]
public class DroppedBackpackInfo
{
    public ulong playerId;
    /// <summary>
    /// Absolute UTC expiry used while running; it is rebuilt from timeRemaining on load, so time
    /// spent offline does not count toward expiry.
    /// </summary>
    public DateTime expiryTime;
    public TimeSpan timeRemaining;
    public string levelName;
    public SerializableVector3 position;
    public SerializableQuaternion rotation;
    /// <summary>
    /// Used directly as an index into droppedBackpackPrefabs, so that array needs an entry for
    /// every backpack level that can drop.
    /// </summary>
    public int backpackLevel;
    /// <summary>
    /// Resource names mapped to amounts; DroppedBackpack.Setup resolves the names back to resource
    /// assets.
    /// </summary>
    public Dictionary<string, int> resources = new Dictionary<string, int>();
}

[Serializable]
public class DroppedBackpacks : Dictionary<ulong, DroppedBackpackInfo>
{
    public DroppedBackpacks()
    {
    }

    /// <summary>
    /// Deserialization constructor that .NET serialization calls when reading a Dictionary subclass
    /// back.
    /// </summary>
    protected DroppedBackpacks(System.Runtime.Serialization.SerializationInfo information, System.Runtime.Serialization.StreamingContext context)
        : base(information, context)
    {
    }
}

public class DroppedBackpackManager : Singleton<DroppedBackpackManager>
{
    [SerializeField] int lifetimeInMinutes = 30; // Value of zero means it lives forever
    [SerializeField] private DroppedBackpack[] droppedBackpackPrefabs;
    [SerializeField] LayerMask groundLayerMask;

    DroppedBackpacks backpacks = new DroppedBackpacks();

    /// <summary>
    /// Every stored record, whatever its level, gets its expiry rebuilt from timeRemaining so the
    /// countdown resumes from now; only records for levelName are instantiated.
    /// </summary>
    void SpawnBackpacks(string levelName)
    {
        DateTime now = DateTime.UtcNow;

        List<ulong> expiredPacks = new List<ulong>();
        foreach (KeyValuePair<ulong, DroppedBackpackInfo> pair in backpacks)
        {
            DroppedBackpackInfo info = pair.Value;
            if (info != null)
            {
                // Ensure the expiry time is in the future
                info.expiryTime = now + info.timeRemaining;

                // Only spawn backpacks for this level
                if (levelName == info.levelName)
                {
                    DroppedBackpack backpack = Instantiate(droppedBackpackPrefabs[info.backpackLevel], info.position.ToVector3(), info.rotation.ToQuaternion());
                    backpack.Setup(info);
                    backpack.Place();
                }
            }
        }

        // Remove expired packs
        foreach (ulong playerId in expiredPacks)
        {
            backpacks.Remove(playerId);
        }
    }

    /// <summary>
    /// The static entry points forward to the singleton and do nothing when no manager instance
    /// exists.
    /// </summary>
    public static void OnPlayerDied(Player player)
    {
        DroppedBackpackManager instance = Singleton<DroppedBackpackManager>.Instance;

        if (instance)
		{
            instance.OnPlayerDiedInternal(player);
        }
    }
    void OnPlayerDiedInternal(Player player)
    {
        SaveFile activeSave = SaveManager.activeSave;
        // Only the local player with an active save gets a record.
        if (player && player.isLocal && activeSave != null)
        {
            // Save dropped backpack information so we can restore it (even if they close the game)
            DroppedBackpackInfo info = new DroppedBackpackInfo();
            info.playerId = player.playerId;
            info.timeRemaining = TimeSpan.FromMinutes(lifetimeInMinutes);
            info.expiryTime = DateTime.UtcNow + info.timeRemaining;
            info.levelName = SceneManager.GetActiveScene().name;
            info.backpackLevel = player.backPackLvl;
            RaycastHit hit; 
            // Casts straight down from one unit above the last stable ground position, up to 10
            // units, against groundLayerMask only.
            if (Physics.Raycast(PlayerInfo.lastStableGroundPosition + Vector3.up, Vector3.down, out hit, 10f, groundLayerMask))
            {
                info.position = new SerializableVector3(hit.point);

                // Orient to terrain normal 
                Vector3 playerForwardVector = Singleton<Player>.Instance.transform.forward;
                // Removes the part of the facing direction along the surface normal so the pack
                // keeps the player's heading while lying on the slope; e.g. forward (0,0,1) on
                // normal (0,1,0) stays (0,0,1).
                Vector3 projectedForward = (playerForwardVector - Vector3.Dot(playerForwardVector, hit.normal) * hit.normal);
                info.rotation = new SerializableQuaternion(Quaternion.LookRotation(projectedForward, hit.normal));
            }
            else
            {
                info.position = new SerializableVector3(PlayerInfo.lastStableGroundPosition);
                info.rotation = new SerializableQuaternion(Quaternion.identity);
            }
            foreach (Cost cost in player.playerRecources.resources)
            {
                int playerResourceAmount = cost.amount;

                int localPlayerResourceAmount;
                // Compares what the player carries with the saved amount. With 40 held and 25
                // saved, 15 goes into the pack. With 10 held and 25 saved, the save drops to 10
                // and nothing is added. Equal amounts change nothing.
                if (activeSave.playerData.resources.TryGetValue(cost.resource.name, out localPlayerResourceAmount))
                {
                    if (playerResourceAmount > localPlayerResourceAmount)
                    {
                        // Player lost items, so add the difference to the dropped pack
                        info.resources[cost.resource.name] = playerResourceAmount - localPlayerResourceAmount;
                    }
                    else if (playerResourceAmount < localPlayerResourceAmount)
                    {
                        // Player has less than the save holds, lower the saved amount to match
                        activeSave.playerData.resources[cost.resource.name] = playerResourceAmount;
                    }
                }
                else
                {
                    // Player has resource that the local client doesn't, add to dropped pack
                    info.resources[cost.resource.name] = playerResourceAmount;
                }
            }

            // A pack is made only when something was lost; assigning by player id replaces any
            // earlier record for that player.
            if(info.resources.Count > 0)
			{
                backpacks[info.playerId] = info;
                DroppedBackpack backpack = Instantiate(droppedBackpackPrefabs[info.backpackLevel], info.position.ToVector3(), info.rotation.ToQuaternion());
                backpack.Setup(info);
                backpack.Spawn();
			}
        }
    }

    public static void OnPickedUp(Player player)
	{
		DroppedBackpackManager instance = Singleton<DroppedBackpackManager>.Instance;
		if (instance)
		{
			instance.OnPickedUpInternal(player);
		}
	}
    void OnPickedUpInternal(Player player)
	{
		if (backpacks.ContainsKey(player.playerId))
			backpacks.Remove(player.playerId);
	}

    public static void CheckExpired(DroppedBackpack backpack)
    {
        DroppedBackpackManager instance = Singleton<DroppedBackpackManager>.Instance;
        if (instance)
        {
            instance.CheckExpiredInternal(backpack);
        }
    }
    void CheckExpiredInternal(DroppedBackpack backpack)
	{
        DateTime now = DateTime.UtcNow;
        // With a lifetime of zero packs never expire; otherwise a pack seen after its expiry loses
        // its record and its object.
        if (lifetimeInMinutes > 0 && now > backpack.BackpackInfo.expiryTime)
        {
            backpacks.Remove(backpack.BackpackInfo.playerId);
            Destroy(backpack.gameObject);
        }
    }

    /// <summary>
    /// Converts each live record's absolute expiry back into time remaining. Expired keys are
    /// gathered first and removed after the loop, because a Dictionary cannot change while it is
    /// being enumerated. The whole step is skipped when the lifetime is zero.
    /// </summary>
    void UpdateForSaveGames()
	{
        if (lifetimeInMinutes > 0)
        {
            DateTime now = DateTime.UtcNow;
            List<ulong> expiredPacks = new List<ulong>();
            foreach (KeyValuePair<ulong, DroppedBackpackInfo> pair in backpacks)
            {
                DroppedBackpackInfo info = pair.Value;

                if (now < info.expiryTime)
				{
                    // Update the time remaining, so we're only considering the timer pauses when player is offline
                    info.timeRemaining = info.expiryTime - now;
				}
				else
				{
                    expiredPacks.Add(pair.Key);
				}
            }

            // Remove expired packs
            foreach (ulong playerId in expiredPacks)
            {
                backpacks.Remove(playerId);
            }
        }
    }

    /// <summary>
    /// Null when no manager exists; otherwise the live dictionary itself after pruning.
    /// </summary>
    public static DroppedBackpacks GetBackpacks()
	{
		DroppedBackpackManager instance = Singleton<DroppedBackpackManager>.Instance;
		if (instance)
        {
			return instance.GetBackpacksInternal();
        }
        return null;
    }
	DroppedBackpacks GetBackpacksInternal()
	{
		UpdateForSaveGames();
		return this.backpacks;
	}
	public static void SetBackpacks(DroppedBackpacks backpacks)
	{
		DroppedBackpackManager instance = Singleton<DroppedBackpackManager>.Instance;
		if (instance)
        {
			instance.SetBackpacksInternal(backpacks);
        }
    }
	void SetBackpacksInternal(DroppedBackpacks backpacks)
	{
		// A null argument becomes an empty dictionary, so the field never holds null and nothing
		// is spawned.
		this.backpacks = backpacks ?? new DroppedBackpacks();
		SpawnBackpacks(SceneManager.GetActiveScene().name);
	}

}
