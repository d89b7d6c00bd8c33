// Stand-in for Unity's physics queries: colliders are boxes by their bounds (BoxCollider sized to its sprite
// when added, as Unity does), and Physics.RaycastAll hits every enabled collider of an active object whose
// world box holds the ray's x,y (rays run along z, as the orthographic camera looks). No bodies are simulated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin, direction;
        /// <summary>
        /// The direction is stored as given, unlike Unity's Ray, which normalizes it, so GetPoint
        /// here scales with the direction's length.
        /// </summary>
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider?.transform;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        public override Bounds bounds
        {
            get
            {
                var s = Vector3.Scale(size, transform.lossyScale);
                return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
        internal override void OnAdded()
        {
            if (gameObject.Find(typeof(SpriteRenderer)) is SpriteRenderer sr && sr.sprite != null)
            { var b = sr.sprite.bounds; size = b.size; center = sr.flipX ? new Vector3(-b.center.x, b.center.y, b.center.z) : b.center; }
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public virtual Bounds bounds => new Bounds(transform.TransformPoint(offset), Vector3.zero);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        public override Bounds bounds
        {
            get { var s = transform.lossyScale; float r = 2 * radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); return new Bounds(transform.TransformPoint(offset), new Vector3(r, r, 0)); }
        }
    }

    /// <summary>What OnCollisionEnter2D receives (no collisions are simulated).</summary>
    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject => collider?.gameObject;
        public Transform transform => collider?.transform;
    }

    public static class Physics
    {
        /// <summary>
        /// The layerMask is ignored, unlike Unity, which skips colliders outside the mask. The hits
        /// come back sorted nearest first, while Unity's RaycastAll gives no set order.
        /// </summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = -1)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in Host.LiveOfType(typeof(Collider), false))
            {
                if (!c.enabled) continue;
                var b = c.bounds;
                Vector3 lo = b.min, hi = b.max;
                if (origin.x < lo.x || origin.x > hi.x || origin.y < lo.y || origin.y > hi.y) continue;
                // Distance and point are taken at the box's centre z rather than at the surface
                // the ray enters, as Unity reports, and the normal is always straight back along
                // z.
                float d = direction.z >= 0 ? b.center.z - origin.z : origin.z - b.center.z;
                if (d < 0 || d > maxDistance) continue;
                hits.Add(new RaycastHit { collider = c, point = new Vector3(origin.x, origin.y, b.center.z), distance = d, normal = new Vector3(0, 0, -Math.Sign(direction.z)) });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity) => RaycastAll(ray.origin, ray.direction, maxDistance);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            var all = RaycastAll(origin, direction, maxDistance);
            hitInfo = all.FirstOrDefault();
            return all.Length > 0;
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity) => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance);

        /// <summary>The object a mouse press at a world point reaches: the nearest collider, 3D or 2D.</summary>
        internal static GameObject TopAt(Vector3 world)
        {
            GameObject best = null;
            float bestZ = float.PositiveInfinity;
            foreach (Component c in Host.LiveOfType(typeof(Collider), false).Concat(Host.LiveOfType(typeof(Collider2D), false)))
            {
                var b = c is Collider c3 ? (c3.enabled ? c3.bounds : (Bounds?)null) : (((Collider2D)c).enabled ? ((Collider2D)c).bounds : (Bounds?)null);
                if (b is not Bounds bb || world.x < bb.min.x || world.x > bb.max.x || world.y < bb.min.y || world.y > bb.max.y || bb.center.z > bestZ) continue;
                bestZ = bb.center.z;
                best = c.gameObject;
            }
            return best;
        }
    }
}
