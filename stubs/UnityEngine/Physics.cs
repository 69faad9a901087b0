// Stand-in for Unity's physics: colliders as plain world-space spheres and boxes (axis-aligned), trigger messages
// from overlapping pairs after each frame, CharacterController.Move without collision, and a Rigidbody holding
// velocities (no simulation).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Trigger messages come from pairwise tests of world shapes, with no Rigidbody needed, whereas
    /// Unity sends them only when one collider of the pair has a Rigidbody or is a
    /// CharacterController.
    /// </summary>
    [Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public class Collider : Component
    {
        public bool isTrigger { get; set; }
        public bool enabled { get; set; } = true;

        internal Vector3 Scale()
        {
            var s = transform.lossyScale;
            return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
        }

        /// <summary>World shape: a sphere (radius &gt;= 0, extents unused) or an axis-aligned box (radius &lt; 0).</summary>
        internal virtual (Vector3 center, float radius, Vector3 extents) Shape() => (transform.position, 0, Vector3.zero);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override (Vector3, float, Vector3) Shape()
        {
            var s = Scale();
            return (transform.TransformPoint(center), radius * Math.Max(s.x, Math.Max(s.y, s.z)), Vector3.zero);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>
        /// Box extents here ignore rotation, so a turned box overlaps as if unrotated, whereas
        /// Unity's BoxCollider turns with its transform.
        /// </summary>
        internal override (Vector3, float, Vector3) Shape() => (transform.TransformPoint(center), -1, Vector3.Scale(size, Scale()) * 0.5f);
    }

    /// <summary>Overlaps as an upright box around its capsule; Move just translates.</summary>
    public class CharacterController : Collider
    {
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public Vector3 center { get; set; }

        /// <summary>
        /// Unity's Move stops at other colliders and reports the contact sides in the returned
        /// flags, whereas here the motion is applied in full and the flags are always None.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            transform.position += motion;
            return CollisionFlags.None;
        }

        internal override (Vector3, float, Vector3) Shape() =>
            (transform.TransformPoint(center), -1, Vector3.Scale(new Vector3(radius, Math.Max(height / 2, radius), radius), Scale()));
    }

    public class Rigidbody : Component
    {
        Vector3 m_AngularVelocity;
        public Vector3 velocity { get; set; }
        public float maxAngularVelocity { get; set; } = 7f;

        public Vector3 angularVelocity
        {
            get => m_AngularVelocity;
            set => m_AngularVelocity = value.magnitude > maxAngularVelocity ? value.normalized * maxAngularVelocity : value;
        }

        /// <summary>Mass and inertia 1: VelocityChange/Impulse add at once, Force/Acceleration over a fixed step.</summary>
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            var world = transform.rotation * torque;
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) world *= Time.fixedDeltaTime;
            angularVelocity += world;
        }
    }

    internal static class PhysicsEngine
    {
        static HashSet<(Collider, Collider)> s_Pairs = new HashSet<(Collider, Collider)>();

        internal static void Step()
        {
            var live = new List<Collider>();
            foreach (var c in Engine.Live<Collider>())
                if (c && c.enabled && c.gameObject.activeInHierarchy) live.Add(c);
            var now = new HashSet<(Collider, Collider)>();
            for (var i = 0; i < live.Count; i++)
                for (var j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    if (a.gameObject == b.gameObject || !(a.isTrigger || b.isTrigger) || !Overlap(a.Shape(), b.Shape())) continue;
                    now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
                }
            var valid = new HashSet<Collider>(live);
            foreach (var pair in s_Pairs)
                if (!now.Contains(pair) && valid.Contains(pair.Item1) && valid.Contains(pair.Item2)) Send("OnTriggerExit", pair);
            foreach (var pair in now) Send(s_Pairs.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter", pair);
            s_Pairs = now;
        }

        static void Send(string message, (Collider a, Collider b) pair)
        {
            if (pair.a && pair.b) pair.a.gameObject.SendMessage(message, pair.b, SendMessageOptions.DontRequireReceiver);
            if (pair.a && pair.b) pair.b.gameObject.SendMessage(message, pair.a, SendMessageOptions.DontRequireReceiver);
        }

        static bool Overlap((Vector3 c, float r, Vector3 e) a, (Vector3 c, float r, Vector3 e) b)
        {
            if (a.r >= 0 && b.r >= 0) return (a.c - b.c).magnitude < a.r + b.r;
            if (a.r < 0 && b.r < 0)
                return Math.Abs(a.c.x - b.c.x) < a.e.x + b.e.x && Math.Abs(a.c.y - b.c.y) < a.e.y + b.e.y && Math.Abs(a.c.z - b.c.z) < a.e.z + b.e.z;
            var (sphere, box) = a.r >= 0 ? (a, b) : (b, a);
            var d = sphere.c - box.c;
            var closest = new Vector3(Mathf.Clamp(d.x, -box.e.x, box.e.x), Mathf.Clamp(d.y, -box.e.y, box.e.y), Mathf.Clamp(d.z, -box.e.z, box.e.z));
            return (d - closest).magnitude < sphere.r;
        }
    }
}
