// The engine stand-in's plain physics (UnityEngine colliders, bodies, ray casts and the per-frame PhysicsSystem): a simple working form so the app's scripts run; not Unity's code.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 GetPoint(float distance)
        {
            return origin + direction * distance;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;

        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;

        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }

        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
    }

    public static class Physics
    {
        // Every layer except "Ignore Raycast" (layer 2).
        public const int DefaultRaycastLayers = ~(1 << 2);

        /// <summary>
        /// Gravity is fixed and read-only here, while Unity's Physics.gravity can be set.
        /// </summary>
        public static Vector3 gravity { get { return new Vector3(0f, -9.81f, 0f); } }

        // Nearest 3D collider the ray enters (a collider holding the origin is not hit).
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            if (ray.direction.sqrMagnitude == 0f)
                return false;
            float best = float.PositiveInfinity;
            foreach (Collider c in PhysicsSystem.Colliders3D())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0)
                    continue;
                float t = c.RayDistance(ray.origin, ray.direction);
                if (t >= 0f && t <= maxDistance && t < best)
                {
                    best = t;
                    hitInfo.collider = c;
                    hitInfo.distance = t;
                    hitInfo.point = ray.GetPoint(t);
                }
            }
            return hitInfo.collider != null;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        // Nearest 2D collider along the ray; a collider holding the origin is hit at distance 0.
        // A zero direction finds a collider holding the origin point.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit2D hit = new RaycastHit2D();
            Vector2 dir = direction.normalized;
            float best = float.PositiveInfinity;
            foreach (Collider2D c in PhysicsSystem.Colliders2D())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0)
                    continue;
                float t;
                if (dir.sqrMagnitude == 0f)
                    t = c.ContainsPoint(origin) ? 0f : -1f;
                else
                    t = c.RayDistance(origin, dir);
                if (t >= 0f && t <= distance && t < best)
                {
                    best = t;
                    hit.collider = c;
                    hit.distance = t;
                    hit.point = origin + dir * t;
                }
            }
            return hit;
        }
    }

    // 3D colliders: shapes are axis-aligned (rotation is ignored).
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        internal virtual bool IsSphere { get { return false; } }
        internal virtual float WorldRadius { get { return 0f; } }

        // Distance along a unit direction to where the ray enters the shape, or -1 (also when the origin is inside).
        internal virtual float RayDistance(Vector3 o, Vector3 d)
        {
            return PhysicsSystem.RayBox(o, d, bounds);
        }

        internal static Vector3 Abs(Vector3 v)
        {
            return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
        }

        internal static float MaxAbs(Vector3 v)
        {
            return Math.Max(Math.Abs(v.x), Math.Max(Math.Abs(v.y), Math.Abs(v.z)));
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position + Vector3.Scale(center, s), Abs(Vector3.Scale(size, s)));
            }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        internal override bool IsSphere { get { return true; } }
        internal override float WorldRadius { get { return radius * MaxAbs(transform.lossyScale); } }

        public override Bounds bounds
        {
            get
            {
                float r = WorldRadius;
                return new Bounds(transform.position + Vector3.Scale(center, transform.lossyScale), new Vector3(2f * r, 2f * r, 2f * r));
            }
        }

        internal override float RayDistance(Vector3 o, Vector3 d)
        {
            Vector3 m = o - bounds.center;
            float r = WorldRadius;
            float b = Vector3.Dot(m, d);
            float c = Vector3.Dot(m, m) - r * r;
            if (c <= 0f)
                return -1f;
            float disc = b * b - c;
            if (b > 0f || disc < 0f)
                return -1f;
            return -b - (float)Math.Sqrt(disc);
        }
    }

    public struct ControllerColliderHit
    {
        public CharacterController controller;
        public Collider collider;

        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    // A box-shaped mover: Move slides along x, z, then y and stops at the faces of non-trigger colliders.
    public class CharacterController : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;

        public bool isGrounded { get; private set; }
        public Vector3 velocity { get; private set; }

        const float Skin = 0.001f;

        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.z));
                float h = Math.Max(height * Math.Abs(s.y), 2f * r);
                return new Bounds(transform.position + Vector3.Scale(center, s), new Vector3(2f * r, h, 2f * r));
            }
        }

        /// <summary>
        /// No step offset, slope limit or skin width applies here, so any face crossed stops the
        /// move. Unity's controller is a capsule that climbs steps up to stepOffset, and its Move
        /// returns collision flags.
        /// </summary>
        public void Move(Vector3 motion)
        {
            if (!enabled || !gameObject.activeInHierarchy)
                return;
            Vector3 start = transform.position;
            List<Collider> solids = PhysicsSystem.Solids(this);
            List<Collider> hits = new List<Collider>();
            Bounds b = bounds;
            Vector3 offset = b.center - start;
            Vector3 half = b.extents;
            Vector3 c = b.center;
            c.x = SlideAxis(0, c, half, motion.x, solids, hits);
            c.z = SlideAxis(2, c, half, motion.z, solids, hits);
            float wantY = c.y + motion.y;
            c.y = SlideAxis(1, c, half, motion.y, solids, hits);
            bool landed = motion.y < 0f && c.y > wantY;
            transform.position = c - offset;

            isGrounded = landed || (motion.y <= 0f && Standing(c, half, solids));
            float dt = Time.deltaTime;
            velocity = dt > 0f ? (transform.position - start) / dt : Vector3.zero;

            foreach (Collider h in hits)
            {
                if (h != null && gameObject != null)
                    gameObject.Dispatch("OnControllerColliderHit", new ControllerColliderHit { controller = this, collider = h });
            }
        }

        // New center coordinate on one axis after moving by delta, stopped at the nearest face crossed.
        static float SlideAxis(int axis, Vector3 c, Vector3 half, float delta, List<Collider> solids, List<Collider> hits)
        {
            float from = Get(c, axis);
            if (delta == 0f)
                return from;
            float to = from + delta;
            Collider stopper = null;
            foreach (Collider s in solids)
            {
                Bounds o = s.bounds;
                if (!OverlapOtherAxes(axis, c, half, o))
                    continue;
                if (delta > 0f)
                {
                    float face = Get(o.min, axis);
                    float edge = from + Get(half, axis);
                    if (face >= edge - Skin && face < edge + delta && face - Get(half, axis) < to)
                    {
                        to = face - Get(half, axis);
                        stopper = s;
                    }
                }
                else
                {
                    float face = Get(o.max, axis);
                    float edge = from - Get(half, axis);
                    if (face <= edge + Skin && face > edge + delta && face + Get(half, axis) > to)
                    {
                        to = face + Get(half, axis);
                        stopper = s;
                    }
                }
            }
            if (stopper != null && !hits.Contains(stopper))
                hits.Add(stopper);
            return to;
        }

        static bool Standing(Vector3 c, Vector3 half, List<Collider> solids)
        {
            float bottom = c.y - half.y;
            foreach (Collider s in solids)
            {
                Bounds o = s.bounds;
                if (Math.Abs(o.max.y - bottom) <= 0.01f && OverlapOtherAxes(1, c, half, o))
                    return true;
            }
            return false;
        }

        static bool OverlapOtherAxes(int axis, Vector3 c, Vector3 half, Bounds o)
        {
            for (int i = 0; i < 3; i++)
            {
                if (i == axis)
                    continue;
                float lo = Get(c, i) - Get(half, i), hi = Get(c, i) + Get(half, i);
                if (!(lo < Get(o.max, i) - Skin && hi > Get(o.min, i) + Skin))
                    return false;
            }
            return true;
        }

        static float Get(Vector3 v, int axis)
        {
            return axis == 0 ? v.x : axis == 1 ? v.y : v.z;
        }
    }

    // 2D colliders work in the x/y plane; shapes are axis-aligned (rotation is ignored).
    public class Collider2D : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Vector2 offset = Vector2.zero;

        /// <summary>
        /// Only a Rigidbody2D on the same object is found here, while Unity also returns one on a
        /// parent object.
        /// </summary>
        public Rigidbody2D attachedRigidbody { get { return GetComponent<Rigidbody2D>(); } }

        public virtual Bounds bounds { get { return new Bounds(Center, Vector3.zero); } }

        internal Vector2 Center
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector2 p = transform.position;
                return p + new Vector2(offset.x * s.x, offset.y * s.y);
            }
        }

        internal virtual bool IsCircle { get { return false; } }
        internal virtual float WorldRadius { get { return 0f; } }

        internal virtual bool ContainsPoint(Vector2 p)
        {
            Bounds b = bounds;
            return p.x >= b.min.x && p.x <= b.max.x && p.y >= b.min.y && p.y <= b.max.y;
        }

        // Distance along a unit direction to the shape (0 when the origin is inside), or -1.
        internal virtual float RayDistance(Vector2 o, Vector2 d)
        {
            if (ContainsPoint(o))
                return 0f;
            Bounds b = bounds;
            return PhysicsSystem.RayBox(new Vector3(o.x, o.y, 0f), new Vector3(d.x, d.y, 0f),
                new Bounds(new Vector3(b.center.x, b.center.y, 0f), new Vector3(b.size.x, b.size.y, 1f)));
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector2 c = Center;
                return new Bounds(new Vector3(c.x, c.y, transform.position.z), new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0f));
            }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override bool IsCircle { get { return true; } }

        internal override float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            }
        }

        public override Bounds bounds
        {
            get
            {
                float r = WorldRadius;
                Vector2 c = Center;
                return new Bounds(new Vector3(c.x, c.y, transform.position.z), new Vector3(2f * r, 2f * r, 0f));
            }
        }

        internal override bool ContainsPoint(Vector2 p)
        {
            float r = WorldRadius;
            return (p - Center).sqrMagnitude <= r * r;
        }

        internal override float RayDistance(Vector2 o, Vector2 d)
        {
            if (ContainsPoint(o))
                return 0f;
            Vector2 m = o - Center;
            float r = WorldRadius;
            float b = m.x * d.x + m.y * d.y;
            float disc = b * b - (m.sqrMagnitude - r * r);
            if (b > 0f || disc < 0f)
                return -1f;
            return -b - (float)Math.Sqrt(disc);
        }
    }

    // What the other side of a 2D contact looks like to the receiver.
    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Rigidbody2D rigidbody { get; internal set; }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2
    }

    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }

    // Only Dynamic bodies move: velocity gains gravity * gravityScale and forces, position gains velocity.
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1f;
        public float mass = 1f;
        RigidbodyType2D type = RigidbodyType2D.Dynamic;

        // A body made Static stops: its velocity is cleared.
        public RigidbodyType2D bodyType
        {
            get { return type; }
            set { type = value; if (value == RigidbodyType2D.Static) velocity = Vector2.zero; }
        }

        internal Vector2 pendingForce;

        public bool isKinematic
        {
            get { return bodyType == RigidbodyType2D.Kinematic; }
            set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        }

        // Impulse changes velocity now; Force is applied over the next physics step.
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType != RigidbodyType2D.Dynamic)
                return;
            float m = mass > 0f ? mass : 1f;
            if (mode == ForceMode2D.Impulse)
                velocity += force / m;
            else
                pendingForce += force;
        }
    }

    // Called by the host once per frame: moves 2D bodies, then sends trigger and collision messages when overlaps begin or end.
    internal static class PhysicsSystem
    {
        /// <summary>
        /// 2D gravity is fixed here, while Unity's Physics2D.gravity can be set; each call also
        /// integrates over the whole frame time, while Unity steps 2D physics at a fixed timestep.
        /// </summary>
        const float Gravity2D = -9.81f;

        sealed class PairComparer : IEqualityComparer<KeyValuePair<Component, Component>>
        {
            public bool Equals(KeyValuePair<Component, Component> a, KeyValuePair<Component, Component> b)
            {
                return (ReferenceEquals(a.Key, b.Key) && ReferenceEquals(a.Value, b.Value))
                    || (ReferenceEquals(a.Key, b.Value) && ReferenceEquals(a.Value, b.Key));
            }

            public int GetHashCode(KeyValuePair<Component, Component> p)
            {
                return RuntimeHelpers.GetHashCode(p.Key) ^ RuntimeHelpers.GetHashCode(p.Value);
            }
        }

        static HashSet<KeyValuePair<Component, Component>> touching3D = new HashSet<KeyValuePair<Component, Component>>(new PairComparer());
        static HashSet<KeyValuePair<Component, Component>> touching2D = new HashSet<KeyValuePair<Component, Component>>(new PairComparer());

        internal static void Step(float dt)
        {
            List<Rigidbody2D> bodies = new List<Rigidbody2D>();
            foreach (GameObject go in Live())
            {
                foreach (Rigidbody2D rb in go.GetComponents<Rigidbody2D>())
                    bodies.Add(rb);
            }
            foreach (Rigidbody2D rb in bodies)
            {
                if (rb == null)
                    continue;
                // Kinematic bodies never move here, even with a velocity, while Unity moves a
                // Kinematic body by its velocity without gravity or forces.
                if (rb.bodyType == RigidbodyType2D.Dynamic)
                {
                    float m = rb.mass > 0f ? rb.mass : 1f;
                    rb.velocity += (new Vector2(0f, Gravity2D * rb.gravityScale) + rb.pendingForce / m) * dt;
                    Vector3 p = rb.transform.position;
                    // Position changes with no contact response, so bodies pass through
                    // non-trigger colliders. Unity's 2D physics keeps them apart.
                    rb.transform.position = new Vector3(p.x + rb.velocity.x * dt, p.y + rb.velocity.y * dt, p.z);
                }
                rb.pendingForce = Vector2.zero;
            }

            List<Collider> c3 = Colliders3D();
            HashSet<KeyValuePair<Component, Component>> now3 = new HashSet<KeyValuePair<Component, Component>>(new PairComparer());
            for (int i = 0; i < c3.Count; i++)
            {
                for (int j = i + 1; j < c3.Count; j++)
                {
                    Collider a = c3[i], b = c3[j];
                    // Any pair that includes a trigger counts here. Unity sends 3D trigger
                    // messages only when one side has a Rigidbody or a CharacterController.
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && Overlap3D(a, b))
                        now3.Add(new KeyValuePair<Component, Component>(a, b));
                }
            }
            List<Collider2D> c2 = Colliders2D();
            HashSet<KeyValuePair<Component, Component>> now2 = new HashSet<KeyValuePair<Component, Component>>(new PairComparer());
            for (int i = 0; i < c2.Count; i++)
            {
                for (int j = i + 1; j < c2.Count; j++)
                {
                    Collider2D a = c2[i], b = c2[j];
                    if (a.gameObject == b.gameObject)
                        continue;
                    // A trigger alone is enough here, and a non-trigger pair needs a body of any
                    // type on either side. Unity needs a Rigidbody2D on one side even for trigger
                    // messages, and two bodies that are both Kinematic or Static make no contact
                    // by default.
                    bool wanted = a.isTrigger || b.isTrigger || a.attachedRigidbody != null || b.attachedRigidbody != null;
                    if (wanted && Overlap2D(a, b))
                        now2.Add(new KeyValuePair<Component, Component>(a, b));
                }
            }

            HashSet<Component> live = new HashSet<Component>(c3);
            foreach (Collider2D c in c2)
                live.Add(c);
            HashSet<KeyValuePair<Component, Component>> old3 = touching3D, old2 = touching2D;
            touching3D = now3;
            touching2D = now2;

            foreach (KeyValuePair<Component, Component> p in now3)
            {
                if (!old3.Contains(p))
                    Both(p, "OnTriggerEnter");
            }
            foreach (KeyValuePair<Component, Component> p in old3)
            {
                // A collider that was disabled, deactivated or destroyed leaves without an exit message.
                if (!now3.Contains(p) && live.Contains(p.Key) && live.Contains(p.Value))
                    Both(p, "OnTriggerExit");
            }
            // 2D pairs that separate get no message here, and no Stay messages are sent in 2D or
            // 3D. Unity sends OnTriggerExit2D or OnCollisionExit2D on separation, plus Stay
            // messages while contact lasts.
            foreach (KeyValuePair<Component, Component> p in now2)
            {
                if (old2.Contains(p))
                    continue;
                Collider2D a = (Collider2D)p.Key, b = (Collider2D)p.Value;
                if (a.isTrigger || b.isTrigger)
                    Both(p, "OnTriggerEnter2D");
                else
                {
                    Send(a, "OnCollisionEnter2D", new Collision2D { collider = b, rigidbody = b.attachedRigidbody });
                    Send(b, "OnCollisionEnter2D", new Collision2D { collider = a, rigidbody = a.attachedRigidbody });
                }
            }
        }

        static void Both(KeyValuePair<Component, Component> p, string message)
        {
            Send(p.Key, message, p.Value);
            Send(p.Value, message, p.Key);
        }

        static void Send(Component receiver, string message, object arg)
        {
            if (receiver != null && receiver.gameObject != null)
                receiver.gameObject.Dispatch(message, arg);
        }

        static List<GameObject> Live()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in GameObject.All)
            {
                if (go != null && go.activeInHierarchy)
                    list.Add(go);
            }
            return list;
        }

        // Enabled 3D colliders on active objects.
        internal static List<Collider> Colliders3D()
        {
            List<Collider> list = new List<Collider>();
            foreach (GameObject go in Live())
            {
                foreach (Collider c in go.GetComponents<Collider>())
                {
                    if (c != null && c.enabled)
                        list.Add(c);
                }
            }
            return list;
        }

        // Enabled 2D colliders on active objects.
        internal static List<Collider2D> Colliders2D()
        {
            List<Collider2D> list = new List<Collider2D>();
            foreach (GameObject go in Live())
            {
                foreach (Collider2D c in go.GetComponents<Collider2D>())
                {
                    if (c != null && c.enabled)
                        list.Add(c);
                }
            }
            return list;
        }

        // Non-trigger 3D colliders a controller stops at (not its own object or children).
        internal static List<Collider> Solids(CharacterController self)
        {
            List<Collider> list = new List<Collider>();
            foreach (Collider c in Colliders3D())
            {
                if (c.isTrigger || c == self)
                    continue;
                bool own = false;
                for (Transform t = c.transform; t != null; t = t.parent)
                {
                    if (t == self.transform)
                    {
                        own = true;
                        break;
                    }
                }
                if (!own)
                    list.Add(c);
            }
            return list;
        }

        static bool Overlap3D(Collider a, Collider b)
        {
            if (a.IsSphere && b.IsSphere)
            {
                float r = a.WorldRadius + b.WorldRadius;
                return (a.bounds.center - b.bounds.center).sqrMagnitude < r * r;
            }
            if (a.IsSphere || b.IsSphere)
            {
                Collider s = a.IsSphere ? a : b, box = a.IsSphere ? b : a;
                Vector3 c = s.bounds.center;
                Bounds o = box.bounds;
                Vector3 q = new Vector3(Clamp(c.x, o.min.x, o.max.x), Clamp(c.y, o.min.y, o.max.y), Clamp(c.z, o.min.z, o.max.z));
                float r = s.WorldRadius;
                return (q - c).sqrMagnitude < r * r;
            }
            Bounds p = a.bounds, k = b.bounds;
            return p.min.x < k.max.x && p.max.x > k.min.x && p.min.y < k.max.y && p.max.y > k.min.y && p.min.z < k.max.z && p.max.z > k.min.z;
        }

        static bool Overlap2D(Collider2D a, Collider2D b)
        {
            if (a.IsCircle && b.IsCircle)
            {
                float r = a.WorldRadius + b.WorldRadius;
                return (a.Center - b.Center).sqrMagnitude < r * r;
            }
            if (a.IsCircle || b.IsCircle)
            {
                Collider2D s = a.IsCircle ? a : b, box = a.IsCircle ? b : a;
                Vector2 c = s.Center;
                Bounds o = box.bounds;
                Vector2 q = new Vector2(Clamp(c.x, o.min.x, o.max.x), Clamp(c.y, o.min.y, o.max.y));
                float r = s.WorldRadius;
                return (q - c).sqrMagnitude < r * r;
            }
            Bounds p = a.bounds, k = b.bounds;
            return p.min.x < k.max.x && p.max.x > k.min.x && p.min.y < k.max.y && p.max.y > k.min.y;
        }

        // Slab test: distance along a unit direction to where the ray enters the box, or -1 (also when it starts inside).
        internal static float RayBox(Vector3 o, Vector3 d, Bounds b)
        {
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z };
            Vector3 lo = b.min, hi = b.max;
            float[] los = { lo.x, lo.y, lo.z }, his = { hi.x, hi.y, hi.z };
            for (int i = 0; i < 3; i++)
            {
                if (ds[i] == 0f)
                {
                    if (os[i] < los[i] || os[i] > his[i])
                        return -1f;
                    continue;
                }
                float t1 = (los[i] - os[i]) / ds[i], t2 = (his[i] - os[i]) / ds[i];
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
            }
            if (tmax < tmin || tmin < 0f)
                return -1f;
            return tmin;
        }

        static float Clamp(float v, float lo, float hi)
        {
            return v < lo ? lo : v > hi ? hi : v;
        }
    }
}
