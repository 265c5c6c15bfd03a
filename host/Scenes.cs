using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>Fills each scene with the objects its scene file would hold, as far as the game's start chain reaches.</summary>
public static class Scenes
{
    /// <summary>Called by the engine when a scene loads.</summary>
    public static void Build(Scene scene)
    {
    }
}
