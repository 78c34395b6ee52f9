// Stand-in for the engine's physics (UnityEngine): Rigidbody, colliders, contact messages and queries; written from the
// game's calls and the documented behaviour. Plain integration on bounding boxes, no contact solver.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32,
        FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        [NonSerialized] Vector3 dv, dw;
        Vector3? com, tensor;

        [field: NonSerialized] public Vector3 velocity { get; set; }
        [field: NonSerialized] public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public bool detectCollisions { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        public Quaternion inertiaTensorRotation { get; set; } = Quaternion.identity;
        public float maxAngularVelocity { get; set; } = 7f;
        public float sleepVelocity { get; set; } = 0.14f;
        public float sleepAngularVelocity { get; set; } = 0.14f;
        public int solverIterationCount { get; set; } = 6;
        public bool useConeFriction { get; set; }

        public bool freezeRotation
        {
            get { return (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation; }
            set { constraints = value ? constraints | RigidbodyConstraints.FreezeRotation : constraints & ~RigidbodyConstraints.FreezeRotation; }
        }
        /// <summary>
        /// When Rigidbody.position is set, Unity moves the transform only after the next physics
        /// step. This stub writes the transform at once.
        /// </summary>
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        // Unless set, the centre of mass is the middle of the body's colliders and the tensor that of a solid box around them.
        public Vector3 centerOfMass
        {
            get { return com ?? (Shape(out Bounds b) ? transform.InverseTransformPoint(b.center) : Vector3.zero); }
            set { com = value; }
        }
        public Vector3 inertiaTensor
        {
            get
            {
                if (tensor.HasValue) return tensor.Value;
                Vector3 s = Shape(out Bounds b) ? b.size : Vector3.one, q = Vector3.Scale(s, s);
                return new Vector3(q.y + q.z, q.x + q.z, q.x + q.y) * (mass / 12f);
            }
            set { tensor = value; }
        }

        bool Shape(out Bounds b)
        {
            b = default(Bounds);
            bool any = false;
            foreach (Collider c in GetComponentsInChildren<Collider>())
            {
                if (!c.enabled || c.attachedRigidbody != this) continue;
                if (any) b.Encapsulate(c.bounds); else b = c.bounds;
                any = true;
            }
            return any;
        }

        static Vector3 Apply(Vector3 v, ForceMode m, Vector3 div)
        {
            if (m == ForceMode.Force || m == ForceMode.Impulse) v = new Vector3(v.x / div.x, v.y / div.y, v.z / div.z);
            return m == ForceMode.Force || m == ForceMode.Acceleration ? v * Time.fixedDeltaTime : v;
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (!isKinematic) dv += Apply(force, mode, Vector3.one * mass);
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            Quaternion r = rotation * inertiaTensorRotation;
            dw += r * Apply(Quaternion.Inverse(r) * torque, mode, inertiaTensor);
        }

        // Falls off linearly from the blast to the nearest point of the body; upwardsModifier lowers the blast for the direction.
        public void AddExplosionForce(float force, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 c = transform.TransformPoint(centerOfMass), near = Shape(out Bounds b) ? b.ClosestPoint(explosionPosition) : c;
            float dist = (near - explosionPosition).magnitude;
            if (explosionRadius > 0f && dist > explosionRadius) return;
            Vector3 dir = c - (explosionPosition - Vector3.up * upwardsModifier);
            if (dir.sqrMagnitude < 1e-12f) dir = Vector3.up;
            AddForce(dir.normalized * (force * (explosionRadius > 0f ? 1f - dist / explosionRadius : 1f)), mode);
        }

        static Vector3 Free(Vector3 v, RigidbodyConstraints c, int bit)
        {
            int m = (int)c;
            return new Vector3((m & bit) != 0 ? 0f : v.x, (m & bit * 2) != 0 ? 0f : v.y, (m & bit * 4) != 0 ? 0f : v.z);
        }

        /// <summary>
        /// This step never reads collisionDetectionMode, interpolation, the sleep thresholds or
        /// solverIterationCount. Bodies here never sleep, and a fast body can jump past a collider
        /// in one step even where Unity's continuous modes would sweep it.
        /// </summary>
        internal void Step(float dt)
        {
            Vector3 v = velocity + dv, w = angularVelocity + dw;
            dv = dw = Vector3.zero;
            if (isKinematic) return;
            if (useGravity) v += Physics.gravity * dt;
            v *= Mathf.Clamp01(1f - drag * dt);
            w *= Mathf.Clamp01(1f - angularDrag * dt);
            if (w.magnitude > maxAngularVelocity) w = w.normalized * maxAngularVelocity;
            velocity = v = Free(v, constraints, 2);
            angularVelocity = w = Free(w, constraints, 16);
            Transform t = transform;
            t.position += v * dt;
            if (w.sqrMagnitude > 0f)
            {
                Vector3 c = t.TransformPoint(centerOfMass);
                Quaternion q = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w.normalized);
                t.rotation = q * t.rotation;
                t.position = c + q * (t.position - c);
            }
        }
    }

    // A plain Collider acts as a box (center, size in local space); the engine's BoxCollider is not used by the game.
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        public virtual Bounds bounds { get { return Physics.Box(transform, center, size); } }
    }

    public class CapsuleCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        public override Bounds bounds
        {
            get
            {
                Vector3 s = Vector3.one * (2f * radius);
                s[direction] = Mathf.Max(height, 2f * radius);
                return Physics.Box(transform, center, s);
            }
        }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public Vector3 relativeVelocity { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5, AllLayers = -1;
        static readonly Vector3 defaultGravity = new Vector3(0f, -9.81f, 0f);
        public static Vector3 gravity { get; set; } = defaultGravity;

        sealed class Pair { public Collider a, b; public bool trigger; }
        static Dictionary<long, Pair> touching = new Dictionary<long, Pair>();

        internal static void Reset()
        {
            gravity = defaultGravity;
            touching.Clear();
        }

        internal static Bounds Box(Transform t, Vector3 c, Vector3 s)
        {
            Bounds b = new Bounds(t.TransformPoint(c), Vector3.zero);
            for (int i = 0; i < 8; i++)
                b.Encapsulate(t.TransformPoint(c + Vector3.Scale(s * 0.5f, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1))));
            return b;
        }

        static bool Live(Collider c) { return c != null && c.enabled && c.gameObject.activeInHierarchy; }

        static List<Collider> Colliders(int mask)
        {
            List<Collider> l = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c.enabled && (mask & (1 << c.gameObject.layer)) != 0) l.Add(c);
            return l;
        }

        // One fixed step: bodies move, then overlaps that begin, last or end send the trigger or collision messages.
        internal static void Step(float dt)
        {
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>()) rb.Step(dt);
            // Every pair of layers is tested here, whereas Unity skips pairs of layers that are
            // unchecked in its layer collision matrix.
            List<Collider> cs = Colliders(AllLayers);
            Bounds[] bs = new Bounds[cs.Count];
            Rigidbody[] rbs = new Rigidbody[cs.Count];
            for (int i = 0; i < cs.Count; i++) { bs[i] = cs[i].bounds; rbs[i] = cs[i].attachedRigidbody; }
            Dictionary<long, Pair> now = new Dictionary<long, Pair>();
            for (int i = 0; i < cs.Count; i++)
                for (int j = i + 1; j < cs.Count; j++)
                {
                    Rigidbody ra = rbs[i], rb = rbs[j];
                    if (ra != null && ra == rb || ra != null && !ra.detectCollisions || rb != null && !rb.detectCollisions) continue;
                    bool trigger = cs[i].isTrigger || cs[j].isTrigger;
                    bool ok = trigger ? ra != null || rb != null : ra != null && !ra.isKinematic || rb != null && !rb.isKinematic;
                    if (!ok || !bs[i].Intersects(bs[j])) continue;
                    Collider a = cs[i], b = cs[j];
                    if (a.GetInstanceID() > b.GetInstanceID()) { a = cs[j]; b = cs[i]; }
                    now[((long)a.GetInstanceID() << 32) | (uint)b.GetInstanceID()] = new Pair { a = a, b = b, trigger = trigger };
                }
            List<KeyValuePair<Pair, string>> events = new List<KeyValuePair<Pair, string>>();
            foreach (KeyValuePair<long, Pair> e in now)
            {
                bool had = touching.TryGetValue(e.Key, out Pair old) && old.trigger == e.Value.trigger;
                events.Add(new KeyValuePair<Pair, string>(e.Value, had ? "Stay" : "Enter"));
            }
            // A collider that was disabled, deactivated or destroyed leaves without an exit message, as in the engine.
            foreach (KeyValuePair<long, Pair> e in touching)
                if (!now.ContainsKey(e.Key) && Live(e.Value.a) && Live(e.Value.b)) events.Add(new KeyValuePair<Pair, string>(e.Value, "Exit"));
            touching = now;
            foreach (KeyValuePair<Pair, string> e in events)
            {
                Pair p = e.Key;
                string msg = (p.trigger ? "OnTrigger" : "OnCollision") + e.Value;
                Send(p.a, p.b, msg, p.trigger);
                Send(p.b, p.a, msg, p.trigger);
            }
        }

        static void Send(Collider self, Collider other, string msg, bool trigger)
        {
            if (self == null || other == null) return;
            object arg = other;
            if (!trigger)
            {
                Bounds a = self.bounds, b = other.bounds;
                Vector3 lo = Vector3.Max(a.min, b.min), hi = Vector3.Min(a.max, b.max), d = hi - lo;
                int axis = d.x <= d.y && d.x <= d.z ? 0 : d.y <= d.z ? 1 : 2;
                Vector3 n = Vector3.zero;
                n[axis] = a.center[axis] >= b.center[axis] ? 1f : -1f;
                Rigidbody rs = self.attachedRigidbody, ro = other.attachedRigidbody;
                // Only one contact is built, at the middle of the two boxes' overlap. Its normal
                // lies along the axis of least overlap and points from the other collider toward
                // this one. Unity reports the contact points of the actual shapes, often several
                // of them.
                arg = new Collision
                {
                    collider = other,
                    relativeVelocity = (rs != null ? rs.velocity : Vector3.zero) - (ro != null ? ro.velocity : Vector3.zero),
                    contacts = new[] { new ContactPoint { point = (lo + hi) * 0.5f, normal = n } }
                };
            }
            GameObject g = self.gameObject;
            g.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != g) body.gameObject.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            List<Collider> l = new List<Collider>();
            foreach (Collider c in Colliders(layerMask)) if (c.bounds.SqrDistance(position) <= radius * radius) l.Add(c);
            return l.ToArray();
        }

        // Sweeps a sphere (radius 0: a ray) against the collider boxes. Colliders the sphere already touches at the start
        // are reported (distance 0, point zero, normal against the sweep) only when startHits is set, as SphereCastAll does.
        static List<RaycastHit> Cast(Vector3 origin, float radius, Vector3 direction, float maxDistance, int mask, bool startHits)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            Vector3 dir = direction.normalized;
            foreach (Collider c in Colliders(mask))
            {
                Bounds b = c.bounds;
                RaycastHit h = new RaycastHit { collider = c };
                if (b.SqrDistance(origin) <= radius * radius)
                {
                    if (!startHits) continue;
                    h.normal = -dir;
                    hits.Add(h);
                    continue;
                }
                // Growing the box by the radius on every side leaves square corners, not rounded
                // ones. A sphere passing close to a box corner can therefore report a hit that
                // Unity's true sphere sweep would miss.
                b.Expand(2f * radius);
                if (!b.IntersectRay(new Ray(origin, dir), out float t) || t > maxDistance) continue;
                Vector3 p = origin + dir * t, d = p - b.center, e = b.extents, n = Vector3.zero;
                int axis = 0;
                for (int i = 1; i < 3; i++) if (Mathf.Abs(d[i]) / Mathf.Max(e[i], 1e-6f) > Mathf.Abs(d[axis]) / Mathf.Max(e[axis], 1e-6f)) axis = i;
                n[axis] = Mathf.Sign(d[axis]);
                h.distance = t;
                h.normal = n;
                h.point = p - n * radius;
                hits.Add(h);
            }
            return hits;
        }

        static bool Nearest(List<RaycastHit> hits, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            foreach (RaycastHit h in hits) if (hit.collider == null || h.distance < hit.distance) hit = h;
            return hit.collider != null;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Nearest(Cast(ray.origin, 0f, ray.direction, maxDistance, layerMask, false), out hitInfo);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Nearest(Cast(origin, radius, direction, maxDistance, layerMask, false), out hitInfo);
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, radius, direction, maxDistance, layerMask, true).ToArray();
        }
    }
}
