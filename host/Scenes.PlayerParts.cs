using UnityEngine;

/// <summary>The parts of the player's prefab that its other jobs need (hurtbox, fishing), and the pack its death drops.</summary>
public static partial class Scenes
{
    /// <summary>
    /// Adds to the player the parts its prefab holds beside those BuildPlayer sets: the hurtbox on its capsule, the fishing
    /// state's catch clip and the fishing minigame's controller, which goes with the player through the levels.
    /// </summary>
    private static void PlayerParts(Player player)
    {
        player.gameObject.AddComponent<Hurtbox>().health = player.GetComponent<Health>();
        ((Lenstate_Fishing)Get(player, "fishingState")).catchAnimation = new AnimationClip { name = "Catch", length = 1.5f };
        Add<Minigame.Fishing.FishingController>("FishingController", player.transform);
    }

    /// <summary>
    /// The dropped-pack manager's pack prefab, one entry for each of the databases' four backpack levels, and the ground it
    /// lays a pack on.
    /// </summary>
    private static void DroppedPacks(DroppedBackpackManager manager)
    {
        // Under an inactive holder that goes with the manager, which lives on through the level loads.
        GameObject prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        prefabs.transform.SetParent(manager.transform, false);
        GameObject pack = new GameObject("DroppedBackpack");
        pack.transform.SetParent(prefabs.transform, false);
        pack.AddComponent<BoxCollider>().isTrigger = true;
        DroppedBackpack prefab = pack.AddComponent<DroppedBackpack>();
        Set(manager, "droppedBackpackPrefabs", new[] { prefab, prefab, prefab, prefab });
        Set(manager, "groundLayerMask", (LayerMask)LayerMask.GetMask("Terrain"));
    }
}
