/*
 * True when the active scene's name begins with CaveScene, as CaveScene2 does.
 */
using UnityEngine.SceneManagement;

internal static class SceneUtils
{
    public static bool IsCave()
    {
        return SceneManager.GetActiveScene().name.StartsWith("CaveScene");
    }
}
