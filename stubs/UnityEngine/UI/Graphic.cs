// Stand-in for the Unity engine (UnityEngine.UI): Graphic, MaskableGraphic and VertexHelper; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Base of the visible UI elements: keeps the colour and whether it takes pointer hits.</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public virtual Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public virtual bool raycastTarget
        {
            get => m_RaycastTarget;
            set => m_RaycastTarget = value;
        }

        public RectTransform rectTransform => GetComponent<RectTransform>();

        public Canvas canvas => GetComponentInParent<Canvas>();

        public virtual void SetVerticesDirty()
        {
        }

        public virtual void SetMaterialDirty()
        {
        }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }
    }

    /// <summary>A Graphic that a Mask can clip.</summary>
    public abstract class MaskableGraphic : Graphic
    {
    }

    /// <summary>The vertices and triangles a Graphic builds in OnPopulateMesh.</summary>
    public class VertexHelper
    {
        private readonly List<Vector3> positions = new List<Vector3>();
        private readonly List<Color32> colors = new List<Color32>();
        private readonly List<Vector4> uvs = new List<Vector4>();
        private readonly List<int> indices = new List<int>();

        public int currentVertCount => positions.Count;

        public void Clear()
        {
            positions.Clear();
            colors.Clear();
            uvs.Clear();
            indices.Clear();
        }

        public void AddVert(Vector3 position, Color32 color, Vector4 uv0)
        {
            positions.Add(position);
            colors.Add(color);
            uvs.Add(uv0);
        }

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            indices.Add(idx0);
            indices.Add(idx1);
            indices.Add(idx2);
        }
    }
}
