// Stand-in for Unity's physics, plain: rigidbodies integrate forces, velocity and drag each fixed step (no gravity,
// no collision response); sphere colliders and axis-aligned box colliders; raycasts; trigger and collision messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Steps each active rigidbody by adding its accumulated force and torque to its velocities,
    /// damping them and moving its transform. It then pairs overlapping colliders with a sort along
    /// x, sends enter messages for new pairs and trigger exit messages for pairs that came apart.
    /// Raycasts test every collider's own shape.
    /// </summary>
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float mass = 1f, drag, angularDrag = 0.05f;
        public bool isKinematic, detectCollisions = true;
        public RigidbodyInterpolation interpolation;
        [NonSerialized] Vector3 force, torque;
        [NonSerialized] Vector3? movePosition;
        [NonSerialized] Quaternion? moveRotation;

        static Vector3 Change(Vector3 v, ForceMode mode, float mass)
        {
            switch (mode)
            {
                case ForceMode.Force: return v / mass * Time.fixedDeltaTime;
                case ForceMode.Acceleration: return v * Time.fixedDeltaTime;
                case ForceMode.Impulse: return v / mass;
                default: return v;
            }
        }
        public void AddForce(Vector3 f, ForceMode mode) { force += Change(f, mode, mass); }
        public void AddForce(Vector3 f) { AddForce(f, ForceMode.Force); }
        public void AddRelativeForce(Vector3 f, ForceMode mode) { AddForce(transform.rotation * f, mode); }
        /// <summary>
        /// Torque is divided by mass here, unlike Unity, which scales it by the body's inertia
        /// tensor.
        /// </summary>
        public void AddTorque(Vector3 t, ForceMode mode) { torque += Change(t, mode, mass); }
        public void AddTorque(Vector3 t) { AddTorque(t, ForceMode.Force); }
        public void AddTorque(float x, float y, float z) { AddTorque(new Vector3(x, y, z)); }
        public void MovePosition(Vector3 position) { movePosition = position; }
        public void MoveRotation(Quaternion rotation) { moveRotation = rotation; }

        internal void Step(float dt)
        {
            if (movePosition.HasValue) transform.position = movePosition.Value;
            if (moveRotation.HasValue) transform.rotation = moveRotation.Value;
            movePosition = null;
            moveRotation = null;
            // No gravity is added here, unlike Unity, where a body with useGravity set falls.
            if (!isKinematic)
            {
                velocity = (velocity + force) * Mathf.Clamp01(1f - drag * dt);
                angularVelocity = (angularVelocity + torque) * Mathf.Clamp01(1f - angularDrag * dt);
                transform.position += velocity * dt;
                float speed = angularVelocity.magnitude;
                if (speed > 0f) transform.rotation = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
            }
            force = torque = Vector3.zero;
        }
    }

    public class Collider : Component
    {
        public bool isTrigger;
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        internal virtual Bounds Box() { return new Bounds(transform.position, Vector3.zero); }
        internal virtual bool Raycast(Ray ray, out float distance, out Vector3 normal)
        {
            var b = Box();
            Vector3 lo = b.min, hi = b.max;
            float near = 0f, far = float.MaxValue;
            normal = Vector3.zero;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = Get(ray.origin, axis), d = Get(ray.direction, axis), min = Get(lo, axis), max = Get(hi, axis);
                distance = 0f;
                if (Math.Abs(d) < 1e-8f)
                {
                    if (o < min || o > max) return false;
                    continue;
                }
                float t1 = (min - o) / d, t2 = (max - o) / d;
                float sign = -1f;
                if (t1 > t2) { var t = t1; t1 = t2; t2 = t; sign = 1f; }
                if (t1 > near)
                {
                    near = t1;
                    normal = Vector3.zero;
                    if (axis == 0) normal.x = sign; else if (axis == 1) normal.y = sign; else normal.z = sign;
                }
                far = Math.Min(far, t2);
                if (near > far) return false;
            }
            // A ray that starts inside the box hits at distance 0, with the reversed ray direction
            // as the normal, where Unity's Physics.Raycast reports no hit.
            distance = near;
            if (normal == Vector3.zero) normal = -ray.direction;
            return true;
        }
        internal static float Get(Vector3 v, int axis) { return axis == 0 ? v.x : axis == 1 ? v.y : v.z; }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        public Vector3 center;
        internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
        internal float WorldRadius
        {
            get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); }
        }
        internal override Bounds Box() { return new Bounds(WorldCenter, Vector3.one * WorldRadius * 2f); }
        internal override bool Raycast(Ray ray, out float distance, out Vector3 normal)
        {
            Vector3 c = WorldCenter, oc = ray.origin - c;
            float r = WorldRadius, b = Vector3.Dot(oc, ray.direction), q = oc.sqrMagnitude - r * r, disc = b * b - q;
            distance = 0f;
            normal = Vector3.zero;
            if (disc < 0f) return false;
            float s = (float)Math.Sqrt(disc);
            // A ray that starts inside the sphere hits at distance 0 here, unlike Unity, whose
            // Physics.Raycast ignores colliders that contain the ray's origin.
            distance = q <= 0f ? 0f : -b - s;
            if (distance < 0f) return false;
            normal = (ray.origin + ray.direction * distance - c).normalized;
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        public Vector3 center;
        internal override Bounds Box()
        {
            var s = transform.lossyScale;
            return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)));
        }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider { get; internal set; }
    }

    public struct ContactPoint
    {
        public Vector3 point, normal;
    }

    public class Collision
    {
        public Vector3 relativeVelocity { get; internal set; }
        public Collider collider { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
    }

    /// <summary>
    /// Joints only hold their settings here; they never constrain or break, unlike Unity's joints.
    /// </summary>
    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 anchor;
        public float breakForce = float.PositiveInfinity, breakTorque = float.PositiveInfinity;
        public bool enableCollision;
    }

    public class FixedJoint : Joint { }

    public class SpringJoint : Joint
    {
        public float spring, damper, minDistance, maxDistance;
    }

    public static class Physics
    {
        static readonly HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();
        static readonly HashSet<KeyValuePair<Collider, Collider>> ignored = new HashSet<KeyValuePair<Collider, Collider>>();

        internal static void Reset()
        {
            touching.Clear();
            ignored.Clear();
        }

        static KeyValuePair<Collider, Collider> Pair(Collider a, Collider b)
        {
            return a.GetHashCode() < b.GetHashCode() ? new KeyValuePair<Collider, Collider>(a, b) : new KeyValuePair<Collider, Collider>(b, a);
        }

        public static void IgnoreCollision(Collider a, Collider b) { ignored.Add(Pair(a, b)); }

        static List<Collider> Colliders()
        {
            var list = new List<Collider>();
            foreach (var go in Engine.objects)
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (var c in go.components)
                {
                    var col = c as Collider;
                    if (col != null && !col.destroyed) list.Add(col);
                }
            }
            return list;
        }

        internal static void Step(float dt)
        {
            foreach (var go in Engine.objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                var body = go.GetComponent<Rigidbody>();
                if (body != null) body.Step(dt);
            }
            var colliders = Colliders().Select(c => new { c, box = c.Box(), body = c.attachedRigidbody }).OrderBy(x => x.box.min.x).ToList();
            var now = new HashSet<KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < colliders.Count; i++)
            {
                var a = colliders[i];
                for (int j = i + 1; j < colliders.Count && colliders[j].box.min.x <= a.box.max.x; j++)
                {
                    var b = colliders[j];
                    if ((a.body == null && b.body == null) || a.body == b.body) continue;
                    if ((a.body != null && !a.body.detectCollisions) || (b.body != null && !b.body.detectCollisions)) continue;
                    if (!Overlap(a.c, a.box, b.c, b.box)) continue;
                    var pair = Pair(a.c, b.c);
                    if (ignored.Contains(pair)) continue;
                    now.Add(pair);
                    // Only enter messages reach solid pairs: there is no OnCollisionStay,
                    // OnCollisionExit or OnTriggerStay, unlike Unity, and overlapping bodies are
                    // never pushed apart.
                    if (!touching.Contains(pair)) Enter(a.c, a.body, b.c, b.body);
                }
            }
            foreach (var pair in touching)
            {
                if (!now.Contains(pair) && !pair.Key.destroyed && !pair.Value.destroyed && (pair.Key.isTrigger || pair.Value.isTrigger))
                {
                    Message(pair.Key, pair.Key.attachedRigidbody, "OnTriggerExit", pair.Value);
                    Message(pair.Value, pair.Value.attachedRigidbody, "OnTriggerExit", pair.Key);
                }
            }
            touching.Clear();
            touching.UnionWith(now);
        }

        static bool Overlap(Collider a, Bounds ba, Collider b, Bounds bb)
        {
            var sa = a as SphereCollider;
            var sb = b as SphereCollider;
            if (sa != null && sb != null)
            {
                float r = sa.WorldRadius + sb.WorldRadius;
                return (sa.WorldCenter - sb.WorldCenter).sqrMagnitude <= r * r;
            }
            if (sa != null || sb != null)
            {
                var s = sa ?? sb;
                var box = sa != null ? bb : ba;
                var c = s.WorldCenter;
                var nearest = Vector3.Max(box.min, Vector3.Min(c, box.max));
                return (nearest - c).sqrMagnitude <= s.WorldRadius * s.WorldRadius;
            }
            return ba.min.x <= bb.max.x && bb.min.x <= ba.max.x && ba.min.y <= bb.max.y && bb.min.y <= ba.max.y && ba.min.z <= bb.max.z && bb.min.z <= ba.max.z;
        }

        static void Enter(Collider a, Rigidbody ra, Collider b, Rigidbody rb)
        {
            if (a.isTrigger || b.isTrigger)
            {
                Message(a, ra, "OnTriggerEnter", b);
                Message(b, rb, "OnTriggerEnter", a);
                return;
            }
            Vector3 va = ra != null ? ra.velocity : Vector3.zero, vb = rb != null ? rb.velocity : Vector3.zero;
            // The contact point is the midpoint of the two bounds centres and the normal joins
            // those centres, not the surface contact Unity reports.
            var point = (a.Box().center + b.Box().center) / 2f;
            var normal = (a.Box().center - b.Box().center).normalized;
            Message(a, ra, "OnCollisionEnter", new Collision { collider = b, relativeVelocity = va - vb, contacts = new[] { new ContactPoint { point = point, normal = normal } } });
            Message(b, rb, "OnCollisionEnter", new Collision { collider = a, relativeVelocity = vb - va, contacts = new[] { new ContactPoint { point = point, normal = -normal } } });
        }

        static void Message(Collider self, Rigidbody body, string name, object arg)
        {
            Engine.SendTo(self.gameObject, name, arg);
            if (body != null && body.gameObject != self.gameObject) Engine.SendTo(body.gameObject, name, arg);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit { distance = float.MaxValue };
            bool found = false;
            foreach (var c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float d;
                Vector3 normal;
                if (c.Raycast(ray, out d, out normal) && d <= maxDistance && d < hitInfo.distance)
                {
                    hitInfo = new RaycastHit { distance = d, normal = normal, point = ray.origin + ray.direction * d, collider = c };
                    found = true;
                }
            }
            if (!found) hitInfo = new RaycastHit();
            return found;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            RaycastHit hit;
            return Raycast(new Ray(origin, direction), out hit, maxDistance, layerMask);
        }
    }
}
