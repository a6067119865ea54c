// Stand-in for the Unity engine: physics. Rigidbody (forces gathered, then applied and integrated with
// gravity by the host loop's FixedUpdate stage), Collider/CapsuleCollider
// (world bounds from the transform), Physics.Raycast (a real ray test against the colliders' bounds),
// RaycastHit, Collision/ContactPoint (made by Host.Collide), ForceMode.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    public sealed class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float mass = 1f, drag, angularDrag = 0.05f;
        public bool useGravity = true, isKinematic;
        [NonSerialized] internal Vector3 pendingForce, pendingImpulse; // per mass: force is scaled by dt later

        /// <summary>Takes effect at the next physics step, as in Unity.</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            float m = mass > 0 ? mass : 1f;
            switch (mode)
            {
                case ForceMode.Force: pendingForce += force / m; break;
                case ForceMode.Acceleration: pendingForce += force; break;
                case ForceMode.Impulse: pendingImpulse += force / m; break;
                case ForceMode.VelocityChange: pendingImpulse += force; break;
            }
        }

        /// <summary>One physics step of dt seconds.</summary>
        internal void Step(float dt)
        {
            if (isKinematic) { pendingForce = pendingImpulse = Vector3.zero; return; }
            velocity += pendingImpulse + pendingForce * dt;
            pendingForce = pendingImpulse = Vector3.zero;
            if (useGravity) velocity += Physics.gravity * dt;
            if (drag > 0) velocity *= Mathf.Clamp01(1f - drag * dt);
            transform.position += velocity * dt;
            if (angularVelocity.sqrMagnitude > 0)
            {
                if (angularDrag > 0) angularVelocity *= Mathf.Clamp01(1f - angularDrag * dt);
                transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
            }
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        /// <summary>The local box (centre, size) that the world bounds are taken from.</summary>
        internal virtual Bounds LocalBox => new Bounds(Vector3.zero, Vector3.one);
        /// <summary>The world axis-aligned box around the transformed local box.</summary>
        public Bounds bounds
        {
            get
            {
                Bounds l = LocalBox; Vector3 e = l.extents;
                var b = new Bounds(transform.TransformPoint(l.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(l.center + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
                return b;
            }
        }
        /// <summary>
        /// Clamps to the world bounding box, so for a capsule the point can lie outside the capsule
        /// itself; Unity gives the closest point on the collider's own shape.
        /// </summary>
        public Vector3 ClosestPoint(Vector3 p)
        {
            Bounds b = bounds; Vector3 lo = b.min, hi = b.max;
            return new Vector3(Mathf.Clamp(p.x, lo.x, hi.x), Mathf.Clamp(p.y, lo.y, hi.y), Mathf.Clamp(p.z, lo.z, hi.z));
        }
        /// <summary>
        /// The ray is tested against the world bounding box, and the normal is that of the box face
        /// hit. Unity tests the collider's own shape, so for a capsule the hit point, distance and
        /// normal can differ.
        /// </summary>
        public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = default;
            if (!bounds.IntersectRay(ray, out float d) || d > maxDistance) return false;
            Vector3 p = ray.GetPoint(d);
            hit = new RaycastHit { point = p, distance = d, collider = this, normal = FaceNormal(p) };
            return true;
        }
        Vector3 FaceNormal(Vector3 p)
        {
            Bounds b = bounds; Vector3 q = p - b.center; int axis = 0; float best = -1;
            for (int i = 0; i < 3; i++)
            {
                float r = b.extents[i] > 0 ? Math.Abs(q[i]) / b.extents[i] : 0;
                if (r > best) { best = r; axis = i; }
            }
            Vector3 n = Vector3.zero; n[axis] = q[axis] >= 0 ? 1 : -1; return n;
        }
    }

    public sealed class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f;
        /// <summary>0 = X, 1 = Y, 2 = Z.</summary>
        public int direction = 1;
        internal override Bounds LocalBox
        {
            get { Vector3 s = Vector3.one * (2 * radius); s[direction] = Math.Max(height, 2 * radius); return new Bounds(center, s); }
        }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider { get; set; }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Collider thisCollider { get; internal set; }
        public Collider otherCollider { get; internal set; }
    }

    /// <summary>What OnCollisionEnter receives: the other object of the contact.</summary>
    public class Collision
    {
        public GameObject gameObject { get; internal set; }
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get; internal set; }
        public Vector3 relativeVelocity { get; internal set; }
        public ContactPoint[] contacts { get; internal set; } = new ContactPoint[0];
    }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        public const int DefaultRaycastLayers = -5;

        static IEnumerable<Collider> Colliders(int layerMask) =>
            Host.liveObjects.Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
                .SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled);

        /// <summary>The nearest enabled collider (on an active object) whose world bounds the ray meets.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default; bool any = false;
            foreach (Collider c in Colliders(layerMask).ToList())
                if (c.Raycast(ray, out RaycastHit h, maxDistance) && (!any || h.distance < hitInfo.distance)) { hitInfo = h; any = true; }
            return any;
        }
    }
}
