// Plain stand-in for the Unity engine (5.x API): box colliders, ray and sphere casts, rigidbodies
// moved by their velocity, and trigger/collision messages. Written for this project so its scripts
// run under .NET; not the engine's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        internal bool Live { get { return enabled && !destroyed && gameObject.activeInHierarchy; } }

        /// <summary>The distance along the ray where it enters the collider grown by radius, or -1.</summary>
        internal virtual float Cast(Vector3 origin, Vector3 dir, float radius) { return -1f; }

        internal virtual Bounds WorldBounds { get { return new Bounds(transform.position, Vector3.zero); } }

        public Bounds bounds { get { return WorldBounds; } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Bounds WorldBounds
        {
            get
            {
                var b = new Bounds(transform.TransformPoint(center), Vector3.zero);
                Vector3 h = size * 0.5f;
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z)));
                return b;
            }
        }

        internal override float Cast(Vector3 origin, Vector3 dir, float radius)
        {
            // The ray in the box's own space, where the box is axis aligned; the radius grows it.
            Quaternion inv = Quaternion.Inverse(transform.rotation);
            Vector3 s = transform.lossyScale;
            Vector3 o = inv * (origin - transform.position);
            Vector3 d = inv * dir;
            o = new Vector3(o.x / s.x, o.y / s.y, o.z / s.z) - center;
            d = new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
            Vector3 h = size * 0.5f + new Vector3(radius / Mathf.Abs(s.x), radius / Mathf.Abs(s.y), radius / Mathf.Abs(s.z));
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < -h[i] || o[i] > h[i]) return -1f;
                    continue;
                }
                float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
                tmin = Mathf.Max(tmin, Mathf.Min(t1, t2));
                tmax = Mathf.Min(tmax, Mathf.Max(t1, t2));
            }
            // A cast that starts inside a collider does not hit it, as in the engine.
            if (tmax < tmin || tmin < 0f) return -1f;
            return tmin;
        }
    }

    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public float mass = 1f;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            // Every mode divides by mass in this stub, whereas in Unity the Acceleration and
            // VelocityChange modes ignore mass.
            velocity += mode == ForceMode.VelocityChange || mode == ForceMode.Impulse ? force / mass : force * Time.fixedDeltaTime / mass;
        }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            Vector3 away = transform.position - explosionPosition;
            // A radius of zero reaches only a body exactly at the centre here, unlike Unity, which
            // then applies the full force at any distance.
            if (away.magnitude > explosionRadius) return;
            float falloff = 1f - away.magnitude / Mathf.Max(explosionRadius, 1e-5f);
            Vector3 dir = away.sqrMagnitude > 1e-8f ? away.normalized : Vector3.up;
            AddForce(dir * explosionForce * falloff);
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public struct LayerMask
    {
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

        public static int NameToLayer(string layerName)
        {
            int i = names.IndexOf(layerName);
            if (i >= 0) return i;
            // An unknown name is added here as a new layer, with no limit of 32 layers, while
            // Unity returns -1 for a layer that is not defined.
            names.Add(layerName);
            return names.Count - 1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames) mask |= 1 << NameToLayer(n);
            return mask;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static IEnumerable<Collider> Colliders(int mask)
        {
            return Engine.Objects().Where(g => g.activeInHierarchy && (mask & (1 << g.layer)) != 0)
                .SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled);
        }

        static RaycastHit[] CastAll(Vector3 origin, Vector3 direction, float radius, float maxDistance, int mask)
        {
            Vector3 dir = direction.normalized;
            var hits = new List<RaycastHit>();
            foreach (Collider c in Colliders(mask))
            {
                float t = c.Cast(origin, dir, radius);
                if (t >= 0f && t <= maxDistance)
                    hits.Add(new RaycastHit { collider = c, distance = t, point = origin + dir * t });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        static bool CastFirst(Vector3 origin, Vector3 direction, float radius, out RaycastHit hit, float maxDistance, int mask)
        {
            RaycastHit[] all = CastAll(origin, direction, radius, maxDistance, mask);
            hit = all.FirstOrDefault();
            return all.Length > 0;
        }

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return CastFirst(ray.origin, ray.direction, 0f, out hit, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return CastFirst(origin, direction, 0f, out hit, maxDistance, layerMask);
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return CastAll(ray.origin, ray.direction, 0f, maxDistance, layerMask);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return CastFirst(origin, direction, radius, out hit, maxDistance, layerMask);
        }

        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return CastAll(ray.origin, ray.direction, radius, maxDistance, layerMask);
        }

        /// <summary>The colliders whose bounds meet the box's bounds.</summary>
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = DefaultRaycastLayers)
        {
            var box = new Bounds(center, Vector3.zero);
            for (int i = 0; i < 8; i++)
                box.Encapsulate(center + orientation * new Vector3((i & 1) == 0 ? -halfExtents.x : halfExtents.x, (i & 2) == 0 ? -halfExtents.y : halfExtents.y, (i & 4) == 0 ? -halfExtents.z : halfExtents.z));
            // The oriented box is grown to its axis-aligned bounds first, so a rotated box can
            // report colliders that Unity would not.
            return Colliders(layerMask).Where(c => c.WorldBounds.Intersects(box)).ToArray();
        }

        internal static void Reset() { touching.Clear(); }

        /// <summary>One fixed step: bodies move by their velocity, then new overlaps send their messages.</summary>
        internal static void Simulate(float dt)
        {
            foreach (GameObject g in Engine.Objects())
            {
                Rigidbody rb = g.GetComponent<Rigidbody>();
                // No gravity is applied and nothing is pushed apart, so bodies pass through each
                // other, unlike Unity, whose rigidbodies fall by default and collide.
                if (rb != null && !rb.isKinematic && g.activeInHierarchy) g.transform.position += rb.velocity * dt;
            }
            List<Collider> all = Colliders(~0).Where(c => c.Live).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    Rigidbody ra = a.attachedRigidbody, rbb = b.attachedRigidbody;
                    if ((ra == null && rbb == null) || ra == rbb) continue;
                    // Overlap is tested on world bounds only, so rotated boxes touch sooner here
                    // than in Unity, which tests the shapes themselves.
                    if (!a.WorldBounds.Intersects(b.WorldBounds)) continue;
                    now.Add((a, b));
                    // Only the Enter messages are ever sent; this stub has no Stay or Exit
                    // messages, which Unity sends while and after colliders touch.
                    if (!touching.Contains((a, b))) Touch(a, b);
                }
            touching.Clear();
            touching.UnionWith(now);
        }

        static void Touch(Collider a, Collider b)
        {
            bool trigger = a.isTrigger || b.isTrigger;
            foreach (var (self, other) in new[] { (a, b), (b, a) })
            {
                if (!self.Live || !other.Live) continue;
                object arg = trigger ? (object)other : new Collision { collider = other };
                string message = trigger ? "OnTriggerEnter" : "OnCollisionEnter";
                var receivers = new List<GameObject> { self.gameObject };
                Rigidbody rb = self.attachedRigidbody;
                if (rb != null && rb.gameObject != self.gameObject) receivers.Add(rb.gameObject);
                // Only active and enabled scripts receive these messages here, whereas Unity also
                // sends trigger and collision messages to disabled MonoBehaviours.
                foreach (GameObject g in receivers)
                    foreach (Component c in g.components.ToList())
                        if (c is MonoBehaviour m && m.isActiveAndEnabled && Messages.Find(c.GetType(), message, 1) != null) c.Call(message, arg);
            }
        }
    }
}
