// Stand-in for the Unity engine (UnityEngine physics): colliders as world boxes, trigger/collision messages, rays, rigidbodies.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    public class Collider : Behaviour
    {
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static Collider() { StandIn.Engine.AfterUpdate += Tick; }
        public bool isTrigger { get; set; }
        protected virtual Vector3 LocalCenter => Vector3.zero;
        protected virtual Vector3 LocalSize => Vector3.one;
        internal bool Live => this && enabled && gameObject.activeInHierarchy;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        /// <summary>
        /// Size is not rotated, so a rotated collider's box is not the enclosing world box Unity
        /// gives.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                Vector3 s = Vector3.one;
                for (Transform t = transform; t != null; t = t.parent) s = Vector3.Scale(s, t.localScale);
                Vector3 size = Vector3.Scale(LocalSize, s);
                return new Bounds(transform.position + transform.rotation * Vector3.Scale(LocalCenter, s), new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z)));
            }
        }
        /// <summary>
        /// Runs each frame after the update, not per physics step; triggers need no rigidbody here,
        /// unlike Unity, and collisions need any rigidbody, even a kinematic one, and never get
        /// Stay.
        /// </summary>
        static void Tick()
        {
            var all = FindObjectsOfType<Collider>().Where(c => c.enabled).ToArray();
            var box = all.Select(c => c.bounds).ToArray();
            var body = all.Select(c => c.attachedRigidbody).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                    if ((all[i].isTrigger || all[j].isTrigger || body[i] || body[j]) && (!body[i] || body[i] != body[j])
                        && all[i].gameObject != all[j].gameObject && box[i].Intersects(box[j])) now.Add((all[i], all[j]));
            foreach (var p in now) Notify(p, touching.Contains(p) ? "Stay" : "Enter");
            foreach (var p in touching) if (!now.Contains(p)) Notify(p, "Exit");
            touching.Clear();
            touching.UnionWith(now);
        }
        static void Notify((Collider a, Collider b) p, string phase)
        {
            if (!p.a || !p.b) return;
            if (p.a.isTrigger || p.b.isTrigger)
            {
                Send(p.a, "OnTrigger" + phase, p.b);
                Send(p.b, "OnTrigger" + phase, p.a);
            }
            else if (phase != "Stay")
            {
                Send(p.a, "OnCollision" + phase, new Collision(p.b));
                Send(p.b, "OnCollision" + phase, new Collision(p.a));
            }
        }
        static void Send(Collider c, string message, object arg)
        {
            if (!c) return;
            var targets = new List<GameObject> { c.gameObject };
            var rb = c.attachedRigidbody;
            if (rb && rb.gameObject != c.gameObject) targets.Add(rb.gameObject);
            foreach (var go in targets)
                foreach (var mb in go.GetComponents<MonoBehaviour>())
                    for (var t = mb.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                    {
                        // Handlers must take one parameter; Unity also calls them when declared
                        // without it.
                        var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                            .FirstOrDefault(x => x.Name == message && x.GetParameters().Length == 1 && x.GetParameters()[0].ParameterType.IsInstanceOfType(arg));
                        if (m == null) continue;
                        try { if (mb) m.Invoke(mb, new[] { arg }); }
                        catch (TargetInvocationException ex) { StandIn.Engine.Report(ex.InnerException); }
                        break;
                    }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        protected override Vector3 LocalCenter => center;
        protected override Vector3 LocalSize => size;
    }

    public class Collision
    {
        public Collision(Collider other) { collider = other; }
        public Collider collider { get; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
    }

    public class Rigidbody : Component
    {
        /// <summary>
        /// Moves bodies by velocity each frame, with no gravity, unlike Unity's default, and no
        /// collision response.
        /// </summary>
        static Rigidbody()
        {
            StandIn.Engine.AfterUpdate += () =>
            {
                foreach (var r in FindObjectsOfType<Rigidbody>())
                    if (!r.isKinematic && r.velocity != Vector3.zero) r.transform.position += r.velocity * Time.deltaTime;
            };
        }
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public float mass { get; set; } = 1f;
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            // Changes velocity at once using the frame's deltaTime, not at the next physics step.
            if (mode == ForceMode.Force) force = force * Time.deltaTime / mass;
            else if (mode == ForceMode.Acceleration) force *= Time.deltaTime;
            else if (mode == ForceMode.Impulse) force /= mass;
            velocity += force;
        }
    }

    public static class Physics
    {
        /// <summary>
        /// The default mask keeps Ignore Raycast, which Unity's default skips, and a ray starting
        /// inside a box hits it at distance 0, which Unity does not report.
        /// </summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = -1)
        {
            var hits = new List<RaycastHit>();
            direction = direction.normalized;
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.Live || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.bounds.IntersectRay(new Ray(origin, direction), out float d, out Vector3 n) && d <= maxDistance)
                    hits.Add(new RaycastHit { collider = c, distance = d, point = origin + direction * d, normal = n });
            }
            return hits.ToArray();
        }
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }
    }

    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        public Vector3 center { get; set; }
        public Vector3 extents { get; set; }
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
        public bool Intersects(Bounds o) => min.x <= o.max.x && max.x >= o.min.x && min.y <= o.max.y && max.y >= o.min.y && min.z <= o.max.z && max.z >= o.min.z;
        internal bool IntersectRay(Ray ray, out float distance, out Vector3 normal)
        {
            float tMin = 0f, tMax = float.MaxValue; distance = 0f; normal = -ray.direction;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i], lo = min[i], hi = max[i];
                if (Mathf.Abs(d) < 1E-8f) { if (o < lo || o > hi) return false; continue; }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > tMin) { tMin = t1; normal = Vector3.zero; normal[i] = d > 0 ? -1f : 1f; }
                tMax = Mathf.Min(tMax, t2);
                if (tMin > tMax) return false;
            }
            distance = tMin;
            return true;
        }
    }

    public struct LayerMask
    {
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        /// <summary>
        /// An unknown name becomes a new layer instead of giving -1 as in Unity.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            int i = names.IndexOf(layerName);
            if (i < 0 && !string.IsNullOrEmpty(layerName) && names.Count < 32) { names.Add(layerName); i = names.Count - 1; }
            return i;
        }
    }
}
