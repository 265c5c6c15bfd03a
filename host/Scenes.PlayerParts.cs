using UnityEngine;

/// <summary>The parts of the player's prefab that its other jobs need: the hurtbox.</summary>
public static partial class Scenes
{
    /// <summary>Adds to the player the parts its prefab holds beside those BuildPlayer sets: the hurtbox on its capsule.</summary>
    private static void PlayerParts(Player player)
    {
        player.gameObject.AddComponent<Hurtbox>().health = player.GetComponent<Health>();
    }
}
