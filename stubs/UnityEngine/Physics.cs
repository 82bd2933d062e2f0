// Stand-in for UnityEngine.Physics and Physics2D: ray and overlap queries over the colliders' world bounds (no simulation).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A half-line from origin along a unit direction.</summary>
    public struct Ray
    {
        Vector3 dir;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            dir = direction.normalized;
        }

        public Vector3 origin { get; set; }

        public Vector3 direction
        {
            get => dir;
            set => dir = value.normalized;
        }

        public Vector3 GetPoint(float distance) => origin + dir * distance;
    }

    /// <summary>What a 3D ray hit.</summary>
    public struct RaycastHit
    {
        public Collider collider { get; internal set; }

        public Vector3 point { get; set; }

        public float distance { get; set; }

        /// <summary>
        /// Always the collider's own transform, while Unity gives the transform of the Rigidbody
        /// attached to the hit collider when there is one.
        /// </summary>
        public Transform transform => collider?.transform;
    }

    /// <summary>What a 2D ray hit; true when it hit something.</summary>
    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }

        public Vector2 point { get; internal set; }

        public float distance { get; internal set; }

        public Transform transform => collider?.transform;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    /// <summary>3D physics queries.</summary>
    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;

        static IEnumerable<Collider> Colliders(int layerMask)
        {
            foreach (Object o in Engine.FindObjects(typeof(Collider), false))
            {
                var c = (Collider)o;
                if (c.IsQueryable && (layerMask & (1 << c.gameObjectField.layer)) != 0)
                {
                    yield return c;
                }
            }
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);

        /// <summary>The nearest collider along the ray within maxDistance.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            bool found = false;
            foreach (Collider c in Colliders(layerMask))
            {
                // A collider whose bounds already contain the ray origin is hit here at distance
                // 0, whereas Unity's Physics.Raycast does not report colliders that the ray starts
                // inside.
                if (c.bounds.IntersectRay(ray, out float d) && d <= maxDistance && (!found || d < hitInfo.distance))
                {
                    hitInfo = new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) };
                    found = true;
                }
            }
            return found;
        }

        /// <summary>The colliders whose bounds the sphere touches.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            var result = new List<Collider>();
            foreach (Collider c in Colliders(layerMask))
            {
                if (c.bounds.SqrDistance(position) <= radius * radius)
                {
                    result.Add(c);
                }
            }
            return result.ToArray();
        }
    }

    /// <summary>2D physics queries in the xy plane.</summary>
    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;

        /// <summary>The nearest 2D collider along the ray; with a zero direction, the topmost (smallest z) at the origin.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit2D best = default;
            float bestZ = float.PositiveInfinity;
            bool point = direction.sqrMagnitude < 1e-12f;
            foreach (Object o in Engine.FindObjects(typeof(Collider2D), false))
            {
                var c = (Collider2D)o;
                if (!c.IsQueryable || (layerMask & (1 << c.gameObjectField.layer)) == 0)
                {
                    continue;
                }
                Bounds b = c.bounds;
                float z = c.transform.position.z;
                if (point)
                {
                    if (c.OverlapPoint(origin) && (!best || z < bestZ))
                    {
                        best = new RaycastHit2D { collider = c, point = origin, distance = 0f };
                        bestZ = z;
                    }
                    continue;
                }
                var flat = new Bounds(new Vector3(b.center.x, b.center.y, 0f), new Vector3(b.size.x, b.size.y, 1f));
                var ray = new Ray(new Vector3(origin.x, origin.y, 0f), new Vector3(direction.x, direction.y, 0f));
                if (flat.IntersectRay(ray, out float d) && d <= distance && (!best || d < best.distance))
                {
                    Vector3 p = ray.GetPoint(d);
                    best = new RaycastHit2D { collider = c, point = new Vector2(p.x, p.y), distance = d };
                }
            }
            return best;
        }
    }
}
