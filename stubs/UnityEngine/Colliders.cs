// Stand-in for the engine's colliders (3D and 2D): shapes whose world bounds the physics queries and taps test against.
namespace UnityEngine
{
    /// <summary>A 3D collider; queries use its world-space bounds.</summary>
    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public bool isTrigger { get; set; }

        public abstract Bounds bounds { get; }

        /// <summary>Enabled and on an active object of the scene.</summary>
        internal bool IsQueryable => enabled && !destroyed && !gameObjectField.isAsset && gameObjectField.activeInHierarchy;

        /// <summary>World bounds of a local box: the axis-aligned box around its eight transformed corners.</summary>
        internal static Bounds WorldBounds(Transform t, Vector3 center, Vector3 size)
        {
            Vector3 half = size * 0.5f;
            var b = new Bounds(t.TransformPoint(center - half), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                var corner = new Vector3((i & 1) != 0 ? half.x : -half.x, (i & 2) != 0 ? half.y : -half.y, (i & 4) != 0 ? half.z : -half.z);
                b.Encapsulate(t.TransformPoint(center + corner));
            }
            return b;
        }
    }

    /// <summary>A box collider (center and size in local space).</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }

        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds => WorldBounds(transform, center, size);
    }

    /// <summary>A 2D collider; queries use its world-space bounds in the xy plane.</summary>
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }

        public Vector2 offset { get; set; }

        public abstract Bounds bounds { get; }

        internal bool IsQueryable => enabledField && !destroyed && !gameObjectField.isAsset && gameObjectField.activeInHierarchy;

        public bool OverlapPoint(Vector2 point)
        {
            Bounds b = bounds;
            return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
        }
    }

    /// <summary>A 2D box collider (size around offset, in local space).</summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        public override Bounds bounds => Collider.WorldBounds(transform, new Vector3(offset.x, offset.y, 0f), new Vector3(size.x, size.y, 0f));
    }

    /// <summary>A 2D circle collider (radius around offset, in local space).</summary>
    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        public override Bounds bounds => Collider.WorldBounds(transform, new Vector3(offset.x, offset.y, 0f), new Vector3(radius * 2f, radius * 2f, 0f));
    }
}
