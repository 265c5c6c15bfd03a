// Stand-in for TextMeshPro (TMPro): TMP_Text and its UI and 3D texts keep their text; nothing is drawn.
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>Base of the TextMeshPro texts: a Graphic holding a string.</summary>
    public abstract class TMP_Text : MaskableGraphic
    {
        [UnityEngine.SerializeField] protected string m_text = string.Empty;

        public virtual string text
        {
            get => m_text;
            set => m_text = value;
        }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }
    }

    /// <summary>A TextMeshPro text on a UI canvas.</summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }

    /// <summary>A TextMeshPro text in the 3D world.</summary>
    public class TextMeshPro : TMP_Text
    {
    }
}
