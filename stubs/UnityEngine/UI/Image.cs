// Stand-in for the Unity engine (UnityEngine.UI): Image, which shows a sprite (here: keeps it).
namespace UnityEngine.UI
{
    /// <summary>Shows a sprite, optionally filled by a fraction.</summary>
    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Mathf.Clamp01(value);
        }

        public float alphaHitTestMinimumThreshold { get; set; }
    }
}
