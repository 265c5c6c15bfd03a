// Stand-in for the Unity engine (UnityEngine): RectTransform, keeping the UI layout values.
using System;

namespace UnityEngine
{
    /// <summary>Transform of a UI element: anchors, pivot and size around its local position.</summary>
    public sealed class RectTransform : Transform
    {
        private Vector2 anchorMinValue = new Vector2(0.5f, 0.5f);
        private Vector2 anchorMaxValue = new Vector2(0.5f, 0.5f);
        private Vector2 pivotValue = new Vector2(0.5f, 0.5f);
        private Vector2 sizeDeltaValue = new Vector2(100f, 100f);

        /// <summary>The axis of SetSizeWithCurrentAnchors.</summary>
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1,
        }

        /// <summary>The edge of SetInsetAndSizeFromParentEdge.</summary>
        public enum Edge
        {
            Left = 0,
            Right = 1,
            Top = 2,
            Bottom = 3,
        }

        public Vector2 anchorMin
        {
            get => anchorMinValue;
            set => SetKeepingPosition(() => anchorMinValue = value);
        }

        public Vector2 anchorMax
        {
            get => anchorMaxValue;
            set => SetKeepingPosition(() => anchorMaxValue = value);
        }

        public Vector2 pivot
        {
            get => pivotValue;
            set => SetKeepingPosition(() => pivotValue = value);
        }

        public Vector2 sizeDelta
        {
            get => sizeDeltaValue;
            set => SetKeepingPosition(() => sizeDeltaValue = value);
        }

        public Vector2 anchoredPosition
        {
            get
            {
                Vector2 reference = AnchorReference();
                return new Vector2(localPos.x - reference.x, localPos.y - reference.y);
            }
            set
            {
                Vector2 reference = AnchorReference();
                localPosition = new Vector3(value.x + reference.x, value.y + reference.y, localPos.z);
            }
        }

        public Vector3 anchoredPosition3D
        {
            get
            {
                Vector2 a = anchoredPosition;
                return new Vector3(a.x, a.y, localPos.z);
            }
            set
            {
                anchoredPosition = value;
                localPosition = new Vector3(localPos.x, localPos.y, value.z);
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 size = Size();
                return new Rect(-pivotValue.x * size.x, -pivotValue.y * size.y, size.x, size.y);
            }
        }

        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDeltaValue, pivotValue);
            set
            {
                Vector2 max = offsetMax;
                SetOffsets(value, max);
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDeltaValue, Vector2.one - pivotValue);
            set
            {
                Vector2 min = offsetMin;
                SetOffsets(min, value);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 parentSize = ParentSize();
            Vector2 s = sizeDelta;
            int i = (int)axis;
            s[i] = size - parentSize[i] * (anchorMaxValue[i] - anchorMinValue[i]);
            sizeDelta = s;
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            int axis = edge == Edge.Top || edge == Edge.Bottom ? 1 : 0;
            bool end = edge == Edge.Top || edge == Edge.Right;
            float anchor = end ? 1f : 0f;
            Vector2 min = anchorMinValue;
            Vector2 max = anchorMaxValue;
            min[axis] = anchor;
            max[axis] = anchor;
            anchorMinValue = min;
            anchorMaxValue = max;
            Vector2 s = sizeDeltaValue;
            s[axis] = size;
            sizeDeltaValue = s;
            Vector2 p = anchoredPosition;
            p[axis] = end ? -inset - size * (1f - pivotValue[axis]) : inset + size * pivotValue[axis];
            anchoredPosition = p;
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++)
            {
                fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
            }
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            // A null array or one with fewer than four elements throws here, in GetWorldCorners as
            // well, while Unity logs an error and leaves the array unchanged.
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        /// <summary>
        /// The body is empty here because rect, offsets and corners are computed from the stored
        /// values on each read, while Unity uses this call to force the layout to be recalculated.
        /// </summary>
        public void ForceUpdateRectTransforms()
        {
        }

        internal void CopyLayout(RectTransform from)
        {
            anchorMinValue = from.anchorMinValue;
            anchorMaxValue = from.anchorMaxValue;
            pivotValue = from.pivotValue;
            sizeDeltaValue = from.sizeDeltaValue;
        }

        private void SetOffsets(Vector2 min, Vector2 max)
        {
            Vector2 size = max - min;
            sizeDeltaValue = size;
            anchoredPosition = min + Vector2.Scale(size, pivotValue);
        }

        private void SetKeepingPosition(Action change)
        {
            Vector2 anchored = anchoredPosition;
            change();
            anchoredPosition = anchored;
        }

        private Vector2 Size()
        {
            Vector2 parentSize = ParentSize();
            return sizeDeltaValue + Vector2.Scale(anchorMaxValue - anchorMinValue, parentSize);
        }

        private Vector2 ParentSize() => parentRef is RectTransform p ? p.Size() : Vector2.zero;

        private Vector2 AnchorReference()
        {
            if (!(parentRef is RectTransform p))
            {
                return Vector2.zero;
            }
            Rect pr = p.rect;
            Vector2 a = new Vector2(Mathf.LerpUnclamped(anchorMinValue.x, anchorMaxValue.x, pivotValue.x), Mathf.LerpUnclamped(anchorMinValue.y, anchorMaxValue.y, pivotValue.y));
            return new Vector2(pr.x + pr.width * a.x, pr.y + pr.height * a.y);
        }
    }
}
