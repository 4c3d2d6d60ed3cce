// Stand-in for the Unity engine: rigid bodies, colliders and joints (state; Physics.Step moves them).
using System;

namespace UnityEngine
{
    public enum ForceMode { Acceleration, VelocityChange }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public bool useGravity = true;
        Vector3 pendingAcceleration;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        /// <summary>Acceleration acts at the next physics step, VelocityChange at once.
        /// A kinematic body ignores forces.</summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Acceleration: pendingAcceleration += force; break;
                case ForceMode.VelocityChange: velocity += force; break;
            }
        }

        /// <summary>One physics step: forces, gravity, then the move by the velocity.</summary>
        internal void Advance(float dt)
        {
            Vector3 acceleration = pendingAcceleration;
            pendingAcceleration = Vector3.zero;
            if (isKinematic) return;
            velocity += acceleration * dt;
            if (useGravity) velocity += Physics.gravity * dt;
            transform.position += velocity * dt;
        }
    }

    /// <summary>A collider's world shape ignores rotation: boxes are axis-aligned.</summary>
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        /// <summary>The Rigidbody on this object or the nearest parent, or null.</summary>
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
        internal Vector3 WorldExtents
        {
            get
            {
                Vector3 s = Vector3.Scale(size, transform.lossyScale) * 0.5f;
                return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
            }
        }

        /// <summary>The point of the world box nearest to p (p itself when inside).</summary>
        internal Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 c = WorldCenter, e = WorldExtents;
            return new Vector3(Math.Clamp(p.x, c.x - e.x, c.x + e.x), Math.Clamp(p.y, c.y - e.y, c.y + e.y),
                Math.Clamp(p.z, c.z - e.z, c.z + e.z));
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
    }

    /// <summary>State only: nothing is jointed.</summary>
    public class HingeJoint : Component
    {
        public Vector3 connectedAnchor;
    }
}
