// Stand-in for Unity's 3D physics, plain: colliders are boxes (Box; Capsule, Sphere and Mesh by their
// bounds) in their transform's space; raycasts hit them by layer mask and skip the collider the ray
// starts in; each fixed step a Rigidbody moves by its velocity under gravity, forces and drag, turns
// by its angular velocity and honours constraints and isKinematic (MovePosition takes effect there);
// where its collider comes to overlap another it is pushed out (a capsule by its true depth, so it
// rests at its own height), settles flat on its underside or its back, and both get OnCollisionEnter.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// These ForceMode values match Unity's, so a cast from an int or a saved value picks the same
    /// mode.
    /// </summary>
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16,
        FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
    }

    public struct ContactPoint
    {
        public Vector3 point, normal;
        public Collider thisCollider, otherCollider;
    }

    public class Collision
    {
        public Collider collider;
        public Vector3 relativeVelocity;
        public ContactPoint[] contacts;
        public int contactCount => contacts.Length;
        public Transform transform => collider.transform;
        public GameObject gameObject => collider.gameObject;
        public Rigidbody rigidbody => collider.attachedRigidbody;
        public ContactPoint GetContact(int index) => contacts[index];
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        /// <summary>The collider's box in its transform's space.</summary>
        internal virtual Bounds LocalBox => new Bounds(Vector3.zero, Vector3.one);
        internal bool Live => enabled && !destroyed && gameObject.activeInHierarchy;
        public Bounds bounds => transform.TransformBounds(LocalBox);
        /// <summary>
        /// The closest point is taken on the world bounding box, where Unity uses the collider's
        /// own shape, so for a rotated or round collider the result can lie outside the real
        /// surface.
        /// </summary>
        public Vector3 ClosestPoint(Vector3 position) => bounds.ClosestPoint(position);
        /// <summary>Half the collider's depth along a world direction, by its world bounding box.</summary>
        internal virtual float Extent(Vector3 normal)
        {
            Vector3 e = bounds.extents;
            return Mathf.Abs(normal.x) * e.x + Mathf.Abs(normal.y) * e.y + Mathf.Abs(normal.z) * e.z;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        internal override Bounds LocalBox => new Bounds(center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override Bounds LocalBox => new Bounds(center, Vector3.one * radius * 2f);
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f;
        public int direction = 1;
        internal override Bounds LocalBox
        {
            get
            {
                Vector3 size = Vector3.one * radius * 2f;
                size[direction] = Mathf.Max(height, radius * 2f);
                return new Bounds(center, size);
            }
        }
        /// <summary>The capsule's true half depth along a world direction: its radius, plus its axis's part.</summary>
        internal override float Extent(Vector3 normal)
        {
            Vector3 s = transform.lossyScale, axis = Vector3.zero;
            axis[direction] = 1f;
            float r = radius * Mathf.Max(Mathf.Abs(s[(direction + 1) % 3]), Mathf.Abs(s[(direction + 2) % 3]));
            float half = Mathf.Max(height * 0.5f * Mathf.Abs(s[direction]), r);
            return r + (half - r) * Mathf.Abs(Vector3.Dot(transform.rotation * axis, normal));
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        public bool convex;
        /// <summary>
        /// Without a mesh, this stub collides and is hit as a unit box; in Unity, a MeshCollider
        /// with no sharedMesh has no shape and hits nothing.
        /// </summary>
        internal override Bounds LocalBox => sharedMesh != null ? sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float mass = 1f, drag, angularDrag = 0.05f, maxAngularVelocity = 7f;
        public bool useGravity = true, isKinematic;
        public RigidbodyConstraints constraints;
        internal Vector3 force, torque;
        internal Vector3? movedTo;

        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        /// <summary>Moves the body in the next physics step, as the engine does.</summary>
        public void MovePosition(Vector3 p) => movedTo = p;
        /// <summary>
        /// Here the rotation is set at once; in Unity, MoveRotation takes effect in the next
        /// physics step, as MovePosition does here.
        /// </summary>
        public void MoveRotation(Quaternion r) => transform.rotation = r;
        /// <summary>
        /// This stub never sleeps and always answers false, where Unity returns true once a resting
        /// body has gone to sleep.
        /// </summary>
        public bool IsSleeping() => false;
        /// <summary>
        /// Empty in this stub: the body has no stored centre of mass or inertia tensor to reset,
        /// and Inertia() recomputes its box each call, where Unity recomputes both from the
        /// colliders.
        /// </summary>
        public void ResetCenterOfMass() { }
        public void ResetInertiaTensor() { }

        public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: force += f; break;
                case ForceMode.Acceleration: force += f * mass; break;
                case ForceMode.Impulse: velocity += f / mass; break;
                case ForceMode.VelocityChange: velocity += f; break;
            }
        }
        public void AddRelativeForce(Vector3 f, ForceMode mode = ForceMode.Force) => AddForce(transform.TransformDirection(f), mode);

        public void AddTorque(Vector3 t, ForceMode mode = ForceMode.Force)
        {
            Vector3 inertia = Inertia();
            Vector3 local = Quaternion.Inverse(transform.rotation) * t;
            Vector3 accel = transform.rotation * new Vector3(local.x / inertia.x, local.y / inertia.y, local.z / inertia.z);
            switch (mode)
            {
                case ForceMode.Force: torque += accel; break;
                case ForceMode.Acceleration: torque += t; break;
                case ForceMode.Impulse: angularVelocity += accel; break;
                case ForceMode.VelocityChange: angularVelocity += t; break;
            }
        }

        /// <summary>The principal moments of a solid box the size of the body's colliders.</summary>
        Vector3 Inertia()
        {
            Collider c = GetComponent<Collider>();
            Vector3 s = c != null ? Vector3.Scale(c.LocalBox.size, transform.lossyScale) : Vector3.one;
            float k = mass / 12f;
            return new Vector3(Mathf.Max(k * (s.y * s.y + s.z * s.z), 1e-4f), Mathf.Max(k * (s.x * s.x + s.z * s.z), 1e-4f), Mathf.Max(k * (s.x * s.x + s.y * s.y), 1e-4f));
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static void IgnoreCollision(Collider a, Collider b, bool ignore = true)
        {
            if (ignore) { ignored.Add((a, b)); ignored.Add((b, a)); }
            else { ignored.Remove((a, b)); ignored.Remove((b, a)); }
        }

        internal static void Removed(Component c)
        {
            if (!(c is Collider col)) return;
            ignored.RemoveWhere(p => p.Item1 == (object)col || p.Item2 == (object)col);
        }

        static IEnumerable<Collider> Colliders() => GameObject.all.ToArray().SelectMany(g => g.components.OfType<Collider>()).Where(c => c.Live);

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
            => Raycast(origin, direction, out _, maxDistance, layerMask);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
            => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            direction = direction.normalized;
            float best = maxDistance;
            bool found = false;
            foreach (Collider c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (Intersect(c, origin, direction, out float t, out Vector3 normal) && t <= best)
                {
                    best = t; found = true;
                    hitInfo = new RaycastHit { collider = c, distance = t, point = origin + direction * t, normal = normal };
                }
            }
            return found;
        }

        /// <summary>Slab test in the collider's own space; a ray that starts inside misses.</summary>
        static bool Intersect(Collider c, Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            distance = 0f; normal = Vector3.up;
            Transform t = c.transform;
            Bounds box = c.LocalBox;
            Vector3 o = t.InverseTransformPoint(origin);
            Vector3 d = t.InverseTransformPoint(origin + direction) - o;
            if (box.Contains(o)) return false;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            int axis = 0; float sign = 1f;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < box.min[i] || o[i] > box.max[i]) return false;
                    continue;
                }
                float t1 = (box.min[i] - o[i]) / d[i], t2 = (box.max[i] - o[i]) / d[i];
                float s = -1f;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; s = 1f; }
                if (t1 > tMin) { tMin = t1; axis = i; sign = s; }
                tMax = Mathf.Min(tMax, t2);
            }
            if (tMin > tMax || tMin < 0f) return false;
            distance = tMin;
            Vector3 n = Vector3.zero;
            n[axis] = sign / Mathf.Max(Mathf.Abs(t.lossyScale[axis]), 1e-6f);
            normal = t.rotation * n;
            normal.Normalize();
            return true;
        }

        internal static void Simulate(float dt)
        {
            var bodies = GameObject.all.ToArray().SelectMany(g => g.components.OfType<Rigidbody>()).Where(b => !b.destroyed && b.gameObject.activeInHierarchy).ToList();
            foreach (Rigidbody b in bodies)
            {
                if (b.movedTo is Vector3 moved) { b.transform.position = moved; b.movedTo = null; }
                if (b.isKinematic) { b.force = b.torque = Vector3.zero; continue; }
                if (b.useGravity) b.velocity += gravity * dt;
                b.velocity += b.force / b.mass * dt;
                b.angularVelocity += b.torque * dt;
                b.force = b.torque = Vector3.zero;
                b.velocity *= Mathf.Clamp01(1f - b.drag * dt);
                b.angularVelocity *= Mathf.Clamp01(1f - b.angularDrag * dt);
                var k = b.constraints;
                if ((k & RigidbodyConstraints.FreezePositionX) != 0) b.velocity.x = 0f;
                if ((k & RigidbodyConstraints.FreezePositionY) != 0) b.velocity.y = 0f;
                if ((k & RigidbodyConstraints.FreezePositionZ) != 0) b.velocity.z = 0f;
                if ((k & RigidbodyConstraints.FreezeRotationX) != 0) b.angularVelocity.x = 0f;
                if ((k & RigidbodyConstraints.FreezeRotationY) != 0) b.angularVelocity.y = 0f;
                if ((k & RigidbodyConstraints.FreezeRotationZ) != 0) b.angularVelocity.z = 0f;
                if (b.angularVelocity.magnitude > b.maxAngularVelocity) b.angularVelocity = b.angularVelocity.normalized * b.maxAngularVelocity;
                b.transform.position += b.velocity * dt;
                float w = b.angularVelocity.magnitude;
                if (w > 0f) b.transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, b.angularVelocity / w) * b.transform.rotation;
            }
            Collide(bodies);
        }

        static void Collide(List<Rigidbody> bodies)
        {
            var now = new HashSet<(Collider, Collider)>();
            var enters = new List<(Collider, Collider, Vector3, Vector3)>();
            // Trigger colliders take no part in this pass and nothing sends OnTriggerEnter,
            // OnTriggerStay or OnTriggerExit, all of which Unity sends.
            var all = Colliders().Where(c => !c.isTrigger).ToList();
            foreach (Rigidbody b in bodies)
            {
                if (b.isKinematic) continue;
                foreach (Collider mine in all.Where(c => c.attachedRigidbody == b).ToList())
                    foreach (Collider other in all)
                    {
                        if (other.attachedRigidbody == b || ignored.Contains((mine, other))) continue;
                        // Resolved in the other collider's own space, so a tilted box acts as a slope.
                        Bounds a = mine.bounds;
                        if (!a.Intersects(other.bounds)) continue;
                        Transform ot = other.transform;
                        Bounds box = other.LocalBox;
                        Vector3 c = ot.InverseTransformPoint(a.center), ls = ot.lossyScale;
                        Vector3 half = Vector3.zero;
                        for (int i = 0; i < 3; i++)
                        {
                            Vector3 axis = Vector3.zero; axis[i] = 1f;
                            half[i] = mine.Extent(ot.rotation * axis) / Mathf.Max(Mathf.Abs(ls[i]), 1e-6f);
                        }
                        int axisIndex = -1; float push = float.MaxValue;
                        for (int i = 0; i < 3; i++)
                        {
                            float up = box.max[i] - (c[i] - half[i]), down = (c[i] + half[i]) - box.min[i];
                            if (up <= 0f || down <= 0f) { axisIndex = -1; break; }
                            float p = up < down ? up : -down;
                            float worldDepth = Mathf.Abs(p * ls[i]);
                            if (worldDepth < Mathf.Abs(push)) { push = Mathf.Sign(p) * worldDepth; axisIndex = i; }
                        }
                        if (axisIndex < 0) continue;
                        Vector3 n = Vector3.zero; n[axisIndex] = 1f;
                        n = (ot.rotation * n).normalized * Mathf.Sign(push);
                        Rigidbody ob = other.attachedRigidbody;
                        Vector3 relative = b.velocity - (ob != null ? ob.velocity : Vector3.zero);
                        b.transform.position += n * Mathf.Abs(push);
                        float into = Vector3.Dot(b.velocity, n);
                        if (into < 0f) b.velocity -= n * into;
                        // Resting on a surface: contact friction settles the body flat on it, on its underside, or
                        // on its back once it has nearly stopped turning, as a body resting on an end topples.
                        bool onUnderside = Vector3.Dot(b.transform.up, n) > 0f;
                        if (n.y > 0.5f && (onUnderside || b.angularVelocity.magnitude < 0.5f))
                        {
                            Vector3 side = onUnderside ? b.transform.up : -b.transform.up;
                            b.angularVelocity *= 0.8f;
                            b.transform.rotation = Quaternion.Slerp(b.transform.rotation, Quaternion.FromToRotation(side, n) * b.transform.rotation, 0.2f);
                        }
                        var key = (mine, other);
                        now.Add(key); now.Add((other, mine));
                        // Only OnCollisionEnter is ever raised, once per new touching pair; Unity
                        // also sends OnCollisionStay while the pair keeps touching and
                        // OnCollisionExit when it parts.
                        if (!touching.Contains(key) && !enters.Any(e => e.Item1 == other && e.Item2 == mine))
                            enters.Add((mine, other, relative, n));
                    }
            }
            touching = now;
            foreach (var (mine, other, relative, n) in enters)
            {
                Vector3 point = mine.bounds.ClosestPoint(other.bounds.center);
                Send(mine, other, relative, point, n);
                Send(other, mine, -relative, point, -n);
            }
        }

        static void Send(Collider self, Collider other, Vector3 relative, Vector3 point, Vector3 normal)
        {
            // Each Collision carries exactly one contact, placed on the bounding box, where Unity
            // can report several contact points on the real shapes.
            var collision = new Collision { collider = other, relativeVelocity = relative, contacts = new[] { new ContactPoint { point = point, normal = normal, thisCollider = self, otherCollider = other } } };
            GameObject target = self.attachedRigidbody != null ? self.attachedRigidbody.gameObject : self.gameObject;
            foreach (var mb in target.GetComponents<MonoBehaviour>())
                if (mb.isActiveAndEnabled || mb.enabled) Engine.Call(mb, "OnCollisionEnter", collision);
        }
    }
}
