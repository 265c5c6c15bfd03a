// Stand-in for TextMeshPro (TMPro): TMP_SpriteAsset, the sprites a text can inline.
using UnityEngine;

namespace TMPro
{
    /// <summary>An asset of sprites for inline use in texts; holds nothing here.</summary>
    public class TMP_SpriteAsset : ScriptableObject
    {
    }
}
