using System.Reflection;
using UnityEngine;

/// <summary>
/// The parts of the player's prefab that its other jobs need (hurtbox, fishing, audio), the gameplay scene's player's
/// occlusion handler, and the pack its death drops.
/// </summary>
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
        PlayerAudio(player);
    }

    /// <summary>
    /// The gameplay scene's player's occlusion handler, which lives and dies with the player it takes as occludee: it casts
    /// a sphere of radius 1 from the player's chest to the camera (20 away) over the scenery's and the buildings' layers,
    /// four times a second.
    /// </summary>
    private static void OcclusionHandler(Player player)
    {
        PlayerOcclusionHandler handler = player.gameObject.AddComponent<PlayerOcclusionHandler>();
        Set(handler, "shape", PlayerOcclusionHandler.OccluderShape.SphereCast);
        Set(handler, "occlusionLayers", (LayerMask)LayerMask.GetMask("Default", "Construct"));
        handler.sCastOffset = Vector3.up;
        handler.radius = 1f;
        handler.sCastDistance = 20;
    }

    /// <summary>
    /// The player's audio: the movement sounds (a sound named after each of the controller's sound fields), the ground its
    /// footsteps cast at (objects, terrain, water) from just above the feet, the water splash, the terrain texture reader
    /// beside it, and the listener over the player's head: the body the ambience zones look for, placed by the
    /// Player_AudioManager.
    /// </summary>
    private static void PlayerAudio(Player player)
    {
        Player_AudioController audio = player.audioController;
        foreach (FieldInfo f in typeof(Player_AudioController).GetFields())
        {
            if (f.FieldType == typeof(Stem.ID))
            {
                f.SetValue(audio, new Stem.ID(f.Name));
            }
        }
        audio.rayLayer = LayerMask.GetMask("Default", "Terrain", "Water");
        audio.raycastPos = new GameObject("StepRay").transform;
        audio.raycastPos.SetParent(audio.transform, false);
        audio.raycastPos.localPosition = Vector3.up * 0.5f;
        Transform prefabs = Prefabs(audio.transform);
        Set(audio, "waterStepParticles", Add<ParticleSystem>("WaterStep", prefabs).gameObject);
        audio.gameObject.AddComponent<GetTerrainTexture>().terrainRayLayer = LayerMask.GetMask("Terrain");

        GameObject ears = new GameObject("PlayerAudio");
        ears.tag = "PlayerAudio";
        ears.layer = player.gameObject.layer;
        ears.transform.SetParent(player.transform, false);
        SphereCollider body = ears.AddComponent<SphereCollider>();
        body.isTrigger = true;
        body.radius = 0.1f;
        Player_AudioManager manager = ears.AddComponent<Player_AudioManager>();
        Set(manager, "listener", ears.AddComponent<AudioListener>());
        Set(manager, "player", player.transform);
        // Raised towards the sky, as SetDistance says: over the head (the capsule is 2 high), clear of the shots from the hands.
        Set(manager, "offset", Vector3.up * 2.5f);
    }

    /// <summary>
    /// The dropped-pack manager's pack prefab, one entry for each of the databases' four backpack levels, and the ground it
    /// lays a pack on.
    /// </summary>
    public static void DroppedPacks(DroppedBackpackManager manager)
    {
        // Under an inactive holder that goes with the manager, which lives on through the level loads.
        Transform prefabs = Prefabs(manager.transform);
        GameObject pack = new GameObject("DroppedBackpack");
        pack.transform.SetParent(prefabs, false);
        pack.AddComponent<BoxCollider>().isTrigger = true;
        DroppedBackpack prefab = pack.AddComponent<DroppedBackpack>();
        Set(manager, "droppedBackpackPrefabs", new[] { prefab, prefab, prefab, prefab });
        Set(manager, "groundLayerMask", (LayerMask)LayerMask.GetMask("Terrain"));
    }
}
