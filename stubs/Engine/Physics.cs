// Stand-in for the Unity engine: gravity, the plain physics step (motion, sphere-box contacts, triggers) and raycasts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct ContactPoint
    {
        public Vector3 point;
        /// <summary>Points from the other collider towards the one receiving the message.</summary>
        public Vector3 normal;
    }

    public class Collision
    {
        internal Collision(Collider other, ContactPoint[] contacts)
        {
            collider = other;
            this.contacts = contacts;
        }

        /// <summary>The other collider.</summary>
        public Collider collider { get; private set; }
        public ContactPoint[] contacts { get; private set; }
        /// <summary>The other side's Rigidbody object when it has one, else its collider's object.</summary>
        public GameObject gameObject
        {
            get
            {
                Rigidbody body = collider.attachedRigidbody;
                return body != null ? body.gameObject : collider.gameObject;
            }
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
    }

    /// <summary>
    /// Plain physics, run by the frame loop once per fixed step after FixedUpdate:
    /// non-kinematic bodies get their forces and gravity and move by their velocity; an enabled
    /// non-trigger sphere of a non-kinematic body is pushed out of enabled non-trigger boxes
    /// (OnCollisionEnter/Stay/Exit to both sides); overlapping enabled colliders where one is a
    /// trigger and one side has a Rigidbody get OnTriggerEnter/Stay/Exit; colliders on layers set
    /// apart with IgnoreLayerCollision never meet (raycasts still hit them). As in Unity, a pair that
    /// ends because a collider was disabled, destroyed or deactivated gets no Exit.
    /// Messages go to the collider's object and to its Rigidbody's object when that is another one.
    /// </summary>
    public static class Physics
    {
        const int DefaultRaycastLayers = ~(1 << 2);
        /// <summary>Spheres this close to a box count as touching it (Unity's default contact offset).</summary>
        const float ContactOffset = 0.01f;
        static readonly Vector3 DefaultGravity = new Vector3(0f, -9.81f, 0f);

        public static Vector3 gravity = DefaultGravity;

        static HashSet<Pair> contactPairs = new HashSet<Pair>();
        static HashSet<Pair> triggerPairs = new HashSet<Pair>();
        /// <summary>Bit j of entry i: layers i and j do not meet (the project's layer collision matrix).</summary>
        static int[] ignoredLayers = new int[32];

        static Physics()
        {
            Engine.Resetting += () =>
            {
                gravity = DefaultGravity;
                contactPairs.Clear();
                triggerPairs.Clear();
                Array.Clear(ignoredLayers, 0, ignoredLayers.Length);
            };
        }

        public static void IgnoreLayerCollision(int layer1, int layer2)
        {
            ignoredLayers[layer1] |= 1 << layer2;
            ignoredLayers[layer2] |= 1 << layer1;
        }

        static bool Ignored(Collider a, Collider b)
        {
            return (ignoredLayers[a.gameObject.layer] & (1 << b.gameObject.layer)) != 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return Raycast(origin, direction, out hit, maxDistance, layerMask);
        }

        /// <summary>Nearest enabled non-trigger collider in the mask; a ray starting inside a shape misses it.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            bool found = false;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || c.isTrigger || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float distance;
                Vector3 normal;
                if (!Cast(c, origin, dir, out distance, out normal)) continue;
                if (distance > maxDistance || (found && distance >= hitInfo.distance)) continue;
                hitInfo = new RaycastHit { point = origin + dir * distance, normal = normal, distance = distance, collider = c };
                found = true;
            }
            return found;
        }

        internal static void Step(float dt)
        {
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
                body.Advance(dt);
            Collider[] colliders = Object.FindObjectsOfType<Collider>();
            StepContacts(colliders);
            StepTriggers(colliders);
        }

        static void StepContacts(Collider[] all)
        {
            var now = new HashSet<Pair>();
            var touches = new List<Pair>();
            var points = new List<ContactPoint>();
            foreach (Collider c in all)
            {
                var sphere = c as SphereCollider;
                if (sphere == null || !sphere.enabled || sphere.isTrigger) continue;
                Rigidbody body = sphere.attachedRigidbody;
                if (body == null || body.isKinematic) continue;
                foreach (Collider o in all)
                {
                    var box = o as BoxCollider;
                    if (box == null || !box.enabled || box.isTrigger || box.attachedRigidbody == body || Ignored(sphere, box)) continue;
                    ContactPoint contact;
                    if (!PushOut(sphere, box, body, out contact)) continue;
                    var pair = new Pair(sphere, box);
                    if (now.Add(pair))
                    {
                        touches.Add(pair);
                        points.Add(contact);
                    }
                }
            }

            foreach (Pair pair in contactPairs)
                if (!now.Contains(pair) && Alive(pair.a) && Alive(pair.b))
                {
                    Send(pair.a, "OnCollisionExit", new Collision(pair.b, new ContactPoint[0]));
                    Send(pair.b, "OnCollisionExit", new Collision(pair.a, new ContactPoint[0]));
                }
            HashSet<Pair> before = contactPairs;
            contactPairs = now;
            for (int i = 0; i < touches.Count; i++)
            {
                string message = before.Contains(touches[i]) ? "OnCollisionStay" : "OnCollisionEnter";
                ContactPoint onBox = new ContactPoint { point = points[i].point, normal = -points[i].normal };
                Send(touches[i].a, message, new Collision(touches[i].b, new[] { points[i] }));
                Send(touches[i].b, message, new Collision(touches[i].a, new[] { onBox }));
            }
        }

        /// <summary>
        /// Moves the body so the sphere no longer sinks into the box and takes away its velocity into
        /// the box. The contact is the box point nearest to the sphere centre, its normal pointing
        /// out of the box; a centre inside the box leaves through the nearest face.
        /// </summary>
        static bool PushOut(SphereCollider sphere, BoxCollider box, Rigidbody body, out ContactPoint contact)
        {
            Vector3 centre = sphere.WorldCenter;
            float radius = sphere.WorldRadius;
            Vector3 point = box.ClosestPoint(centre);
            Vector3 normal = Vector3.zero;
            float depth;
            float distance = (centre - point).magnitude;
            if (distance > 0f)
            {
                contact = new ContactPoint();
                if (distance > radius + ContactOffset) return false;
                normal = (centre - point) / distance;
                depth = radius - distance;
            }
            else
            {
                Vector3 boxCentre = box.WorldCenter, extents = box.WorldExtents;
                int axis = 0;
                float least = float.MaxValue, side = 1f;
                for (int i = 0; i < 3; i++)
                {
                    float offset = Axis(centre, i) - Axis(boxCentre, i);
                    float inside = Axis(extents, i) - Math.Abs(offset);
                    if (inside < least)
                    {
                        least = inside;
                        axis = i;
                        side = offset < 0f ? -1f : 1f;
                    }
                }
                normal = WithAxis(normal, axis, side);
                point = WithAxis(point, axis, Axis(boxCentre, axis) + side * Axis(extents, axis));
                depth = least + radius;
            }
            if (depth > 0f)
            {
                body.position += normal * depth;
                float into = Vector3.Dot(body.velocity, normal);
                if (into < 0f) body.velocity -= normal * into;
            }
            contact = new ContactPoint { point = point, normal = normal };
            return true;
        }

        static void StepTriggers(Collider[] all)
        {
            var colliders = new List<Collider>();
            var bodies = new List<Rigidbody>();
            foreach (Collider c in all)
                if (c.enabled)
                {
                    colliders.Add(c);
                    bodies.Add(c.attachedRigidbody);
                }
            var now = new HashSet<Pair>();
            var touches = new List<Pair>();
            // Each pair needs a body on one side (a here) and a trigger; colliders of one body never meet.
            for (int i = 0; i < colliders.Count; i++)
            {
                if (bodies[i] is null) continue;
                for (int j = 0; j < colliders.Count; j++)
                {
                    if (ReferenceEquals(bodies[i], bodies[j]) || (bodies[j] is not null && j < i)) continue;
                    Collider a = colliders[i], b = colliders[j];
                    if ((!a.isTrigger && !b.isTrigger) || Ignored(a, b)) continue;
                    var pair = new Pair(a, b);
                    if (Overlap(a, b) && now.Add(pair)) touches.Add(pair);
                }
            }

            foreach (Pair pair in triggerPairs)
                if (!now.Contains(pair) && Alive(pair.a) && Alive(pair.b))
                {
                    Send(pair.a, "OnTriggerExit", pair.b);
                    Send(pair.b, "OnTriggerExit", pair.a);
                }
            HashSet<Pair> before = triggerPairs;
            triggerPairs = now;
            foreach (Pair pair in touches)
            {
                string message = before.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter";
                Send(pair.a, message, pair.b);
                Send(pair.b, message, pair.a);
            }
        }

        static bool Overlap(Collider a, Collider b)
        {
            if (a is BoxCollider && b is SphereCollider)
            {
                Collider t = a;
                a = b;
                b = t;
            }
            if (a is SphereCollider sphere)
            {
                Vector3 centre = sphere.WorldCenter;
                if (b is SphereCollider other) return (centre - other.WorldCenter).magnitude < sphere.WorldRadius + other.WorldRadius;
                if (b is BoxCollider box) return (centre - box.ClosestPoint(centre)).magnitude < sphere.WorldRadius;
                return false;
            }
            if (a is BoxCollider x && b is BoxCollider y)
            {
                Vector3 xc = x.WorldCenter, xe = x.WorldExtents, yc = y.WorldCenter, ye = y.WorldExtents;
                return Math.Abs(xc.x - yc.x) < xe.x + ye.x && Math.Abs(xc.y - yc.y) < xe.y + ye.y
                    && Math.Abs(xc.z - yc.z) < xe.z + ye.z;
            }
            return false;
        }

        /// <summary>Ray (unit direction) against one collider's world shape.</summary>
        static bool Cast(Collider c, Vector3 origin, Vector3 dir, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            if (c is SphereCollider sphere)
            {
                Vector3 centre = sphere.WorldCenter;
                float radius = sphere.WorldRadius;
                Vector3 m = origin - centre;
                float b = Vector3.Dot(m, dir), k = Vector3.Dot(m, m) - radius * radius;
                float disc = b * b - k;
                if (k < 0f || b > 0f || disc < 0f) return false;
                distance = -b - MathF.Sqrt(disc);
                normal = (origin + dir * distance - centre) / radius;
                return true;
            }
            if (c is BoxCollider box)
            {
                Vector3 centre = box.WorldCenter, extents = box.WorldExtents;
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                int axis = 0;
                for (int i = 0; i < 3; i++)
                {
                    float lo = Axis(centre, i) - Axis(extents, i), hi = Axis(centre, i) + Axis(extents, i);
                    float o = Axis(origin, i), d = Axis(dir, i);
                    if (Math.Abs(d) < 1e-8f)
                    {
                        if (o < lo || o > hi) return false;
                        continue;
                    }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    if (t1 > t2)
                    {
                        float t = t1;
                        t1 = t2;
                        t2 = t;
                    }
                    if (t1 > near)
                    {
                        near = t1;
                        axis = i;
                    }
                    far = Math.Min(far, t2);
                    if (near > far) return false;
                }
                if (near < 0f) return false;
                distance = near;
                normal = WithAxis(normal, axis, Axis(dir, axis) > 0f ? -1f : 1f);
                return true;
            }
            return false;
        }

        static float Axis(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }

        static Vector3 WithAxis(Vector3 v, int i, float value)
        {
            if (i == 0) v.x = value;
            else if (i == 1) v.y = value;
            else v.z = value;
            return v;
        }

        static bool Alive(Collider c)
        {
            return c != null && c.enabled && c.gameObject.activeInHierarchy;
        }

        /// <summary>To the collider's object, and to its Rigidbody's object when that is another one.</summary>
        static void Send(Collider c, string message, object arg)
        {
            c.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody body = c.attachedRigidbody;
            if (body != null && body.gameObject != c.gameObject)
                body.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>An unordered pair of colliders, compared by reference (destroyed ones stay distinct).</summary>
        struct Pair : System.IEquatable<Pair>
        {
            public readonly Collider a, b;
            public Pair(Collider a, Collider b)
            {
                this.a = a;
                this.b = b;
            }
            public bool Equals(Pair o)
            {
                return (ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b)) || (ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a));
            }
            public override bool Equals(object o) { return o is Pair p && Equals(p); }
            public override int GetHashCode() { return a.GetInstanceID() ^ b.GetInstanceID(); }
        }
    }
}
