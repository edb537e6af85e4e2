// Stand-in for Unity's physics (UnityEngine.Physics, colliders, Rigidbody, LayerMask): colliders as world axis-aligned boxes, nearest-hit raycasts, trigger enter/exit on overlap, bodies moving by their velocity; no solver.
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;

        internal abstract IEnumerable<Vector3> LocalPoints();

        internal bool Takes => this != null && enabled && gameObject.activeInHierarchy;

        // The world axis-aligned box around the shape's points; null when it has no shape.
        internal Bounds? Extent()
        {
            Bounds? b = null;
            foreach (Vector3 p in LocalPoints())
            {
                Vector3 w = transform.TransformPoint(p);
                if (b is Bounds e) { e.Encapsulate(w); b = e; }
                else b = new Bounds(w, Vector3.zero);
            }
            return b;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = new Vector3(1, 1, 1);

        internal override IEnumerable<Vector3> LocalPoints()
        {
            for (int i = 0; i < 8; i++)
                yield return new Vector3((i & 1) == 0 ? -size.x / 2 : size.x / 2, (i & 2) == 0 ? -size.y / 2 : size.y / 2, (i & 4) == 0 ? -size.z / 2 : size.z / 2);
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        internal override IEnumerable<Vector3> LocalPoints() => sharedMesh != null ? sharedMesh.vertices : new Vector3[0];
    }

    public enum ForceMode { VelocityChange = 2 }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public Vector3 velocity { get; set; }

        /// <summary>
        /// The mode is ignored, and the force is always added straight to velocity, as with
        /// VelocityChange; in Unity the Force mode also divides by mass and the time step.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (!isKinematic) velocity += force;
        }
    }

    public struct LayerMask
    {
        int mask;
        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int v) => new LayerMask { mask = v };
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        /// <summary>
        /// The default mask here is every layer, whereas Unity's default also skips the Ignore
        /// Raycast layer.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = ~0) => Cast(origin, direction, out _, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = ~0) => Cast(origin, direction, out hitInfo, maxDistance, layerMask);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = ~0) => Cast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);

        // The nearest collider ahead; as in the engine, one the ray starts inside of is not hit.
        static bool Cast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = default;
            Vector3 d = direction.normalized;
            bool found = false;
            foreach (Collider c in Engine.AllLive<Collider>())
            {
                if (c.Takes && (layerMask & (1 << c.gameObject.layer)) != 0 && c.Extent() is Bounds b && b.IntersectRay(new Ray(origin, d), out float t)
                    && t >= 0 && t <= maxDistance && (!found || t < hit.distance))
                {
                    hit = new RaycastHit { collider = c, point = origin + d * t, distance = t };
                    found = true;
                }
            }
            return found;
        }

        static readonly List<(Collider a, Collider b)> contacts = new List<(Collider a, Collider b)>();

        internal static void EngineReset() => contacts.Clear();

        internal static void EngineStep(float dt)
        {
            // Bodies keep their velocity with no gravity or drag, unlike Unity, where useGravity
            // is on by default.
            foreach (Rigidbody r in Engine.AllLive<Rigidbody>())
                if (!r.isKinematic && r.gameObject.activeInHierarchy) r.transform.position += r.velocity * dt;

            var live = new List<(Collider c, Bounds b)>();
            foreach (Collider c in Engine.AllLive<Collider>())
                if (c.Takes && c.Extent() is Bounds b) live.Add((c, b));
            // Every overlapping pair counts, whereas Unity sends trigger messages only when one
            // collider is a trigger and a Rigidbody is involved; OnTriggerStay is never sent.
            var now = new List<(Collider a, Collider b)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                    if (live[i].c.gameObject != live[j].c.gameObject && live[i].b.Intersects(live[j].b)) now.Add((live[i].c, live[j].c));
            var old = new List<(Collider a, Collider b)>(contacts);
            contacts.Clear();
            contacts.AddRange(now);
            foreach (var p in old) if (!Has(now, p)) Send(p, "OnTriggerExit");
            foreach (var p in now) if (!Has(old, p)) Send(p, "OnTriggerEnter");
        }

        static bool Has(List<(Collider a, Collider b)> list, (Collider a, Collider b) p) =>
            list.Exists(q => ReferenceEquals(q.a, p.a) && ReferenceEquals(q.b, p.b) || ReferenceEquals(q.a, p.b) && ReferenceEquals(q.b, p.a));

        static void Send((Collider a, Collider b) p, string message)
        {
            if (p.a != null && p.a.gameObject.activeInHierarchy) Engine.SendMessage(p.a.gameObject, message, p.b);
            if (p.b != null && p.b.gameObject.activeInHierarchy) Engine.SendMessage(p.b.gameObject, message, p.a);
        }
    }
}
