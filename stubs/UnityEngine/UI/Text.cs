// Stand-in for the Unity engine (UnityEngine.UI): the legacy Text component.
namespace UnityEngine.UI
{
    /// <summary>Shows a string (here: keeps it).</summary>
    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = string.Empty;

        public virtual string text
        {
            get => m_Text;
            set => m_Text = value;
        }
    }
}
