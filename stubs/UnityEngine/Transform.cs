// Stand-in for UnityEngine.Transform: the object hierarchy with local and world position, rotation and scale composed through the parents.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Position, rotation and scale of an object, and its place in the hierarchy.</summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform parentField;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPositionField;
        internal Quaternion localRotationField = Quaternion.identity;
        internal Vector3 localScaleField = Vector3.one;

        internal Transform()
        {
        }

        // ---- Local values ----
        public Vector3 localPosition
        {
            get => GetLocalPosition();
            set => SetLocalPosition(value);
        }

        internal virtual Vector3 GetLocalPosition() => localPositionField;

        internal virtual void SetLocalPosition(Vector3 value) => localPositionField = value;

        public Quaternion localRotation
        {
            get => localRotationField;
            set => localRotationField = value;
        }

        public Vector3 localEulerAngles
        {
            get => localRotationField.eulerAngles;
            set => localRotationField = Quaternion.Euler(value);
        }

        public Vector3 localScale
        {
            get => localScaleField;
            set => localScaleField = value;
        }

        // ---- World values ----
        public Vector3 position
        {
            get => parentField == null ? localPosition : parentField.TransformPoint(localPosition);
            set => localPosition = parentField == null ? value : parentField.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentField == null ? localRotationField : parentField.rotation * localRotationField;
            set => localRotationField = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value;
        }

        /// <summary>The world length of each local axis: a child turned a quarter under a stretched parent takes the stretch of the axis it lies along.</summary>
        public Vector3 lossyScale => parentField == null ? localScaleField : Vector3.Scale(parentField.AxisScale(localRotationField), localScaleField);

        /// <summary>The world lengths of the unit axes of a child turned by rot.</summary>
        Vector3 AxisScale(Quaternion rot)
        {
            Vector3 origin = TransformPoint(Vector3.zero);
            return new Vector3((TransformPoint(rot * Vector3.right) - origin).magnitude, (TransformPoint(rot * Vector3.up) - origin).magnitude,
                (TransformPoint(rot * Vector3.forward) - origin).magnitude);
        }

        public Vector3 right => rotation * Vector3.right;

        public Vector3 up => rotation * Vector3.up;

        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 inParent = localPosition + localRotationField * Vector3.Scale(localScaleField, p);
            return parentField == null ? inParent : parentField.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = parentField == null ? p : parentField.InverseTransformPoint(p);
            return Divide(Quaternion.Inverse(localRotationField) * (inParent - localPosition), localScaleField);
        }

        internal static Vector3 Divide(Vector3 a, Vector3 b) =>
            new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);

        // ---- Hierarchy ----
        public Transform parent
        {
            get => parentField;
            set => SetParent(value, true);
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentField))
            {
                return;
            }
            for (Transform t = p; t != null; t = t.parentField)
            {
                if (ReferenceEquals(t, this))
                {
                    Debug.LogError("Cannot make " + name + " a child of its own descendant " + p.name);
                    return;
                }
            }
            bool wasActive = gameObjectField.activeInHierarchy;
            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = lossyScale;
            parentField?.children.Remove(this);
            parentField = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                rotation = worldRot;
                position = worldPos;
                localScaleField = p == null ? worldScale : Divide(worldScale, p.AxisScale(localRotationField));
            }
            Engine.ParentChanged(this, wasActive);
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentField != null)
                {
                    t = t.parentField;
                }
                return t;
            }
        }

        public int childCount => children.Count;

        /// <summary>
        /// An index out of range throws the List's ArgumentOutOfRangeException here, unlike Unity,
        /// which throws a UnityException about the child being out of bounds.
        /// </summary>
        public Transform GetChild(int index) => children[index];

        /// <summary>Finds a descendant by a path of child names separated by '/' (inactive ones too).</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                Transform next = null;
                foreach (Transform c in t.children)
                {
                    if (c.gameObjectField.name == part)
                    {
                        next = c;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                t = next;
            }
            return t;
        }

        public void SetAsFirstSibling() => MoveAmongSiblings(0);

        public void SetAsLastSibling() => MoveAmongSiblings(int.MaxValue);

        /// <summary>Moves this transform to an index among its parent's children (roots keep creation order).</summary>
        void MoveAmongSiblings(int index)
        {
            List<Transform> list = parentField?.children;
            if (list == null)
            {
                return;
            }
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        /// <summary>Replaces the plain Transform of an object by a RectTransform, keeping its place and local values.</summary>
        internal static RectTransform UpgradeToRect(GameObject go)
        {
            Transform old = go.transformComponent;
            var rt = new RectTransform
            {
                gameObjectField = go,
                parentField = old.parentField,
                localRotationField = old.localRotationField,
                localScaleField = old.localScaleField
            };
            rt.localPosition = old.localPositionField;
            rt.children.AddRange(old.children);
            foreach (Transform c in rt.children)
            {
                c.parentField = rt;
            }
            if (old.parentField != null)
            {
                List<Transform> list = old.parentField.children;
                list[list.IndexOf(old)] = rt;
            }
            go.components[go.components.IndexOf(old)] = rt;
            go.transformComponent = rt;
            old.destroyed = true;
            return rt;
        }
    }
}
