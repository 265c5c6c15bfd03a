// Stand-in for Febucci Text Animator (Febucci.UI): the player shows its text at once in the TMP text beside it.
using TMPro;
using UnityEngine;

namespace Febucci.UI
{
    /// <summary>Types a text into the TMP text of its GameObject; here the whole text appears at once.</summary>
    public class TextAnimatorPlayer : MonoBehaviour
    {
        public void ShowText(string text)
        {
            TMP_Text target = GetComponent<TMP_Text>();
            if (target != null)
            {
                target.text = text;
            }
        }
    }
}

namespace Febucci.UI.Core
{
    /// <summary>Builds the global database of text effects; nothing to build here.</summary>
    public static class TAnimBuilder
    {
        public static void InitializeGlobalDatabase()
        {
        }
    }
}
