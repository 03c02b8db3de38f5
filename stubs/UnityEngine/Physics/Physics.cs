// Stand-in for the Unity engine (colliders, rigidbodies, Physics2D queries): keeps shapes and
// state; queries use plain axis-aligned geometry over the live, enabled colliders. No contacts are simulated.

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class Collider2D : Behaviour
    {
        /// <summary>Plain: a point at the object's position.</summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        protected Bounds Box(Vector2 offset, Vector2 size)
        {
            Vector3 s = transform.lossyScale;
            var scale = new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), 0f);
            return new Bounds(transform.position + Vector3.Scale(offset, s), Vector3.Scale(size, scale));
        }
    }

    public class BoxCollider2D : Collider2D
    {
        // Prefab data is not loaded here, so every box has Unity's default size.
        public Vector2 offset;
        public Vector2 size = Vector2.one;
        public override Bounds bounds { get { return Box(offset, size); } }
    }

    public class CircleCollider2D : Collider2D
    {
        // Prefab data is not loaded here, so every circle has Unity's default radius.
        internal Vector2 offset;
        internal float radius = 0.5f;
        public override Bounds bounds { get { return Box(offset, new Vector2(radius * 2f, radius * 2f)); } }
    }

    public sealed class Rigidbody2D : Component { }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    public static class Physics2D
    {
        /// <summary>The nearest live, enabled 2D collider whose box the ray meets (a zero direction tests the point).</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            Collider2D best = null;
            float bestT = float.PositiveInfinity;
            foreach (var c in Object.FindObjectsOfType<Collider2D>())
            {
                if (!c.isActiveAndEnabled) continue;
                Bounds b = c.bounds;
                float t;
                if (Hit(origin, direction, b.min, b.max, out t) && t < bestT) { best = c; bestT = t; }
            }
            return new RaycastHit2D { collider = best };
        }

        static bool Hit(Vector2 o, Vector2 d, Vector3 min, Vector3 max, out float t)
        {
            float tMin = 0f, tMax = float.PositiveInfinity;
            t = 0f;
            for (int axis = 0; axis < 2; axis++)
            {
                float oa = axis == 0 ? o.x : o.y, da = axis == 0 ? d.x : d.y;
                float lo = axis == 0 ? min.x : min.y, hi = axis == 0 ? max.x : max.y;
                if (Mathf.Approximately(da, 0f)) { if (oa < lo || oa > hi) return false; continue; }
                float t1 = (lo - oa) / da, t2 = (hi - oa) / da;
                if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
                tMin = Mathf.Max(tMin, t1); tMax = Mathf.Min(tMax, t2);
                if (tMin > tMax) return false;
            }
            t = tMin;
            return true;
        }
    }
}
