// Stand-in for UnityEngine.RectTransform: anchors, pivot, size and anchored position laid out in the parent's rect.
namespace UnityEngine
{
    /// <summary>A Transform whose local position follows from anchors, pivot and anchored position inside the parent's rect.</summary>
    public sealed class RectTransform : Transform
    {
        internal Vector2 anchorMinField = new Vector2(0.5f, 0.5f);
        internal Vector2 anchorMaxField = new Vector2(0.5f, 0.5f);
        internal Vector2 anchoredPositionField;
        internal Vector2 sizeDeltaField = new Vector2(100f, 100f);
        internal Vector2 pivotField = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin
        {
            get => anchorMinField;
            set => anchorMinField = value;
        }

        public Vector2 anchorMax
        {
            get => anchorMaxField;
            set => anchorMaxField = value;
        }

        public Vector2 anchoredPosition
        {
            get => anchoredPositionField;
            set => anchoredPositionField = value;
        }

        public Vector3 anchoredPosition3D
        {
            get => new Vector3(anchoredPositionField.x, anchoredPositionField.y, localPositionField.z);
            set
            {
                anchoredPositionField = new Vector2(value.x, value.y);
                localPositionField.z = value.z;
            }
        }

        public Vector2 sizeDelta
        {
            get => sizeDeltaField;
            set => sizeDeltaField = value;
        }

        public Vector2 pivot
        {
            get => pivotField;
            set => pivotField = value;
        }

        /// <summary>The parent's rect in its local space (zero-sized when the parent is not a RectTransform).</summary>
        Rect ParentRect => parentField is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f);

        Vector2 Size
        {
            get
            {
                Rect pr = ParentRect;
                return sizeDeltaField + Vector2.Scale(anchorMaxField - anchorMinField, new Vector2(pr.width, pr.height));
            }
        }

        /// <summary>The rect in local space: the pivot is at the origin.</summary>
        public Rect rect
        {
            get
            {
                Vector2 size = Size;
                return new Rect(-pivotField.x * size.x, -pivotField.y * size.y, size.x, size.y);
            }
        }

        /// <summary>The point of the parent's rect that the anchored position is measured from.</summary>
        Vector2 AnchorReference
        {
            get
            {
                Rect pr = ParentRect;
                var prMin = new Vector2(pr.xMin, pr.yMin);
                var prSize = new Vector2(pr.width, pr.height);
                Vector2 refMin = prMin + Vector2.Scale(anchorMinField, prSize);
                Vector2 refMax = prMin + Vector2.Scale(anchorMaxField, prSize);
                return refMin + Vector2.Scale(refMax - refMin, pivotField);
            }
        }

        internal override Vector3 GetLocalPosition()
        {
            Vector2 r = AnchorReference;
            return new Vector3(r.x + anchoredPositionField.x, r.y + anchoredPositionField.y, localPositionField.z);
        }

        internal override void SetLocalPosition(Vector3 value)
        {
            Vector2 r = AnchorReference;
            anchoredPositionField = new Vector2(value.x - r.x, value.y - r.y);
            localPositionField.z = value.z;
        }

        /// <summary>Corners in world space: bottom-left, top-left, top-right, bottom-right.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }
    }
}
