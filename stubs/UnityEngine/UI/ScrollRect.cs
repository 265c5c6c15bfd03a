// Stand-in for the Unity engine (UnityEngine.UI): ScrollRect, which keeps its scroll position (no layout is done).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>A scrollable view; keeps its normalized scroll position.</summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;

        /// <summary>
        /// Only stored: neither setting the position nor a drag moves the content here, whereas
        /// Unity's ScrollRect scrolls the content to match.
        /// </summary>
        private Vector2 position;

        public RectTransform content
        {
            get => m_Content;
            set => m_Content = value;
        }

        public RectTransform viewport
        {
            get => m_Viewport;
            set => m_Viewport = value;
        }

        public Vector2 normalizedPosition
        {
            get => position;
            set => position = value;
        }

        public float horizontalNormalizedPosition
        {
            get => position.x;
            set => position.x = value;
        }

        public float verticalNormalizedPosition
        {
            get => position.y;
            set => position.y = value;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
        }
    }
}
