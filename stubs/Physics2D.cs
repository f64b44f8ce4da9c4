// Stand-in for the engine's 2D physics (UnityEngine): hands the simulation to the NuGet package Aether.Physics2D.
using System;
using System.Collections.Generic;
using System.Linq;
using nkast.Aether.Physics2D.Dynamics;
using nkast.Aether.Physics2D.Dynamics.Contacts;
using nkast.Aether.Physics2D.Dynamics.Joints;
using AVector2 = nkast.Aether.Physics2D.Common.Vector2;

namespace UnityEngine
{
    /// <summary>
    /// A body in the Aether world. The settings are read at every step; velocity (world units per
    /// second) is kept here between steps; a kinematic body neither moves by it nor keeps it.
    /// </summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1;
        public float gravityScale = 1;
        public bool isKinematic;
        public bool fixedAngle;

        internal Body body;
        internal Vector2 lastPosition;
        internal float lastAngle;

        internal override void OnAttached()
        {
            body = null;
            Physics2D.rigidbodies.Add(this);
        }

        internal override void OnDestroyed()
        {
            Physics2D.rigidbodies.Remove(this);
            Physics2D.RemoveBody(body);
        }
    }

    /// <summary>
    /// A shape on the body of the nearest Rigidbody2D at or above its object, or else on a static
    /// body of its own, scaled by the transform. A trigger is an Aether sensor.
    /// </summary>
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        internal Fixture fixture;
        internal Body ownBody;
        internal Vector2 lastPosition;
        internal float lastAngle;
        internal AVector2 builtCenter;
        internal AVector2 builtSize;

        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

        /// <summary>Shape size in world units under the given lossy scale.</summary>
        internal abstract Vector2 ScaledSize(Vector3 scale);

        /// <summary>Creates the fixture; center and size are in Aether units.</summary>
        internal abstract Fixture Build(Body body, AVector2 center, AVector2 size);

        internal override void OnAttached()
        {
            fixture = null;
            ownBody = null;
            Physics2D.colliders.Add(this);
        }

        internal override void OnDestroyed()
        {
            Physics2D.colliders.Remove(this);
            Physics2D.RemoveFixture(this);
            Physics2D.RemoveBody(ownBody);
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Vector2 ScaledSize(Vector3 scale) { return new Vector2(radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y)), 1); }
        internal override Fixture Build(Body body, AVector2 center, AVector2 size) { return body.CreateCircle(size.X, 1, center); }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal override Vector2 ScaledSize(Vector3 scale) { return new Vector2(size.x * Math.Abs(scale.x), size.y * Math.Abs(scale.y)); }
        internal override Fixture Build(Body body, AVector2 center, AVector2 size) { return body.CreateRectangle(size.X, size.Y, 1, center); }
    }

    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
        public bool collideConnected;
    }

    /// <summary>
    /// While enabled and both bodies are in the world: an Aether distance joint, soft by frequency
    /// and damping, between the centres of this object's body and connectedBody.
    /// </summary>
    public class SpringJoint2D : Joint2D
    {
        public float distance = 1;
        public float frequency = 1;
        public float dampingRatio;

        internal DistanceJoint joint;

        internal override void OnAttached()
        {
            joint = null;
            Physics2D.joints.Add(this);
        }

        internal override void OnDestroyed()
        {
            Physics2D.joints.Remove(this);
            Physics2D.RemoveJoint(joint);
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float distance;
    }

    public class Collision2D
    {
        /// <summary>The other body's object (the other collider's, when it has no body).</summary>
        public GameObject gameObject;
    }

    /// <summary>Layer names 0..31 are set by the host; a mask has bit n for layer n.</summary>
    public struct LayerMask
    {
        private static readonly string[] names = new string[32];

        public static void SetLayerName(int layer, string name) { names[layer] = name; }
        public static int NameToLayer(string name) { return name == null ? -1 : Array.IndexOf(names, name); }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer >= 0)
                    mask |= 1 << layer;
            }

            return mask;
        }
    }

    public static class Physics2D
    {
        /// <summary>Aether units per world unit: 1800 units/s moves 0.36 per 0.02 s step, under Aether's limit of 2.</summary>
        internal const float Scale = 0.01f;
        private const float Deg2Rad = (float)(Math.PI / 180);

        internal static readonly List<Rigidbody2D> rigidbodies = new List<Rigidbody2D>();
        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        internal static readonly List<SpringJoint2D> joints = new List<SpringJoint2D>();
        /// <summary>The layer collision matrix: bit n of entry m set when layers m and n meet; all meet at first.</summary>
        private static readonly int[] layerMasks = Enumerable.Repeat(-1, 32).ToArray();
        private static readonly World world = new World(AVector2.Zero);
        private static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            int bits1 = 1 << layer1, bits2 = 1 << layer2;
            layerMasks[layer1] = ignore ? layerMasks[layer1] & ~bits2 : layerMasks[layer1] | bits2;
            layerMasks[layer2] = ignore ? layerMasks[layer2] & ~bits1 : layerMasks[layer2] | bits1;
        }

        /// <summary>Every collider on the ray (triggers too) whose layer is in the mask, nearest first.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = ~(1 << 2))
        {
            Sync();
            var hits = new List<RaycastHit2D>();
            distance = Math.Min(distance, 1e6f);
            if (distance <= 0 || direction.sqrMagnitude == 0)
                return hits.ToArray();

            world.RayCast((fixture, point, normal, fraction) =>
            {
                var collider = (Collider2D)fixture.Tag;
                if ((layerMask & (1 << collider.gameObject.layer)) == 0)
                    return -1;
                hits.Add(new RaycastHit2D { collider = collider, distance = fraction * distance });
                return 1;
            }, ToAether(origin), ToAether(origin + direction.normalized * distance));
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        /// <summary>One fixed step: the scripts' changes in, gravity, the Aether step, the results out, the enter messages.</summary>
        public static void Simulate(float dt)
        {
            Sync();
            foreach (var rb in rigidbodies)
            {
                var body = rb.body;
                if (body != null && body.Enabled && body.BodyType == BodyType.Dynamic && body.Awake)
                    body.LinearVelocity += ToAether(gravity * (rb.gravityScale * dt));
            }

            world.Step(dt);
            foreach (var rb in rigidbodies)
            {
                var body = rb.body;
                if (body == null || !body.Enabled || body.BodyType != BodyType.Dynamic)
                    continue;
                rb.velocity = FromAether(body.LinearVelocity);
                rb.lastPosition = FromAether(body.Position);
                var t = rb.transform;
                t.position = new Vector3(rb.lastPosition.x, rb.lastPosition.y, t.position.z);
                if (!rb.fixedAngle)
                {
                    rb.lastAngle = body.Rotation / Deg2Rad;
                    t.rotation = Quaternion.Euler(0, 0, rb.lastAngle);
                }
            }

            SendEnterMessages();
        }

        internal static void RemoveBody(Body body)
        {
            if (body != null && body.World != null)
                world.Remove(body);
        }

        internal static void RemoveJoint(Joint joint)
        {
            if (joint != null && joint.World != null)
                world.Remove(joint);
        }

        internal static void RemoveFixture(Collider2D collider)
        {
            var fixture = collider.fixture;
            collider.fixture = null;
            if (fixture != null && fixture.Body.World != null)
                fixture.Body.Remove(fixture);
        }

        private static AVector2 ToAether(Vector2 v) { return new AVector2(v.x * Scale, v.y * Scale); }
        private static Vector2 FromAether(AVector2 v) { return new Vector2(v.X / Scale, v.Y / Scale); }
        private static bool Near(AVector2 a, AVector2 b) { return Math.Abs(a.X - b.X) < 1e-5f && Math.Abs(a.Y - b.Y) < 1e-5f; }

        /// <summary>Moves the body to its transform if a script has moved the transform since the last sync.</summary>
        private static void Place(Body body, Transform t, ref Vector2 lastPosition, ref float lastAngle)
        {
            Vector2 p = t.position;
            float angle = t.eulerAngles.z;
            if ((p - lastPosition).sqrMagnitude < 1e-6f && Math.Abs(Math.IEEERemainder(angle - lastAngle, 360)) < 1e-3)
                return;
            body.SetTransform(ToAether(p), angle * Deg2Rad);
            if (body.BodyType == BodyType.Dynamic)
                body.Awake = true;
            lastPosition = p;
            lastAngle = angle;
        }

        /// <summary>Brings the Aether world in line with the components: bodies, then fixtures, then joints.</summary>
        internal static void Sync()
        {
            foreach (var rb in rigidbodies)
                SyncBody(rb);
            foreach (var collider in colliders)
                SyncCollider(collider);
            foreach (var rb in rigidbodies)
            {
                if (rb.body != null && rb.body.BodyType == BodyType.Dynamic && rb.mass > 0)
                    rb.body.Mass = rb.mass;
            }

            foreach (var joint in joints)
                SyncJoint(joint);
        }

        private static void SyncBody(Rigidbody2D rb)
        {
            bool active = rb.gameObject.activeInHierarchy;
            if (rb.body == null)
            {
                if (!active)
                    return;
                rb.lastPosition = rb.transform.position;
                rb.lastAngle = rb.transform.eulerAngles.z;
                rb.body = world.CreateBody(ToAether(rb.lastPosition), rb.lastAngle * Deg2Rad, BodyType.Dynamic);
            }

            var body = rb.body;
            body.Enabled = active;
            if (!active)
                return;
            var type = rb.isKinematic ? BodyType.Kinematic : BodyType.Dynamic;
            if (body.BodyType != type)
                body.BodyType = type;
            body.FixedRotation = rb.fixedAngle;
            // Continuous collision: a fired ball (1800 units/s) moves a whole ball size per 0.02 s step
            // and would otherwise pass into the ball it hits before their triggers join them.
            body.IsBullet = true;
            if (rb.isKinematic)
                rb.velocity = Vector2.zero;
            body.LinearVelocity = ToAether(rb.velocity);
            Place(body, rb.transform, ref rb.lastPosition, ref rb.lastAngle);
        }

        private static void SyncCollider(Collider2D c)
        {
            bool active = c.enabled && c.gameObject.activeInHierarchy;
            var rb = active ? c.attachedRigidbody : null;
            var t = c.transform;
            Vector3 scale = t.lossyScale;
            var offset = new Vector2(c.offset.x * scale.x, c.offset.y * scale.y);
            Body target = null;
            AVector2 center = AVector2.Zero;
            if (active && rb == null)
            {
                if (c.ownBody == null)
                {
                    c.lastPosition = t.position;
                    c.lastAngle = t.eulerAngles.z;
                    c.ownBody = world.CreateBody(ToAether(c.lastPosition), c.lastAngle * Deg2Rad, BodyType.Static);
                }

                Place(c.ownBody, t, ref c.lastPosition, ref c.lastAngle);
                target = c.ownBody;
                center = ToAether(offset);
            }
            else if (rb != null && rb.body != null && rb.body.Enabled)
            {
                // The collider's centre in the body's frame.
                target = rb.body;
                Vector2 d = (Vector2)t.position + offset - (Vector2)rb.transform.position;
                float cos = (float)Math.Cos(target.Rotation), sin = (float)Math.Sin(target.Rotation);
                center = ToAether(new Vector2(d.x * cos + d.y * sin, d.y * cos - d.x * sin));
            }

            if (c.ownBody != null && c.ownBody != target)
            {
                RemoveBody(c.ownBody);
                c.ownBody = null;
            }

            var size = ToAether(c.ScaledSize(scale));
            if (c.fixture == null || c.fixture.Body != target || !Near(center, c.builtCenter) || !Near(size, c.builtSize))
            {
                RemoveFixture(c);
                if (target == null || size.X <= 0 || size.Y <= 0)
                    return;
                c.fixture = c.Build(target, center, size);
                c.fixture.Tag = c;
                c.builtCenter = center;
                c.builtSize = size;
            }

            // Setting IsSensor wakes the body, so only a change is passed on.
            if (c.fixture.IsSensor != c.isTrigger)
                c.fixture.IsSensor = c.isTrigger;
            int layer = c.gameObject.layer;
            c.fixture.CollisionCategories = (Category)(1 << layer);
            c.fixture.CollidesWith = (Category)layerMasks[layer];
        }

        private static void SyncJoint(SpringJoint2D j)
        {
            if (!j.enabled && j.joint == null)
                return;
            var own = j.GetComponent<Rigidbody2D>();
            Body a = own != null ? own.body : null;
            Body b = j.connectedBody != null ? j.connectedBody.body : null;
            bool want = j.enabled && j.gameObject.activeInHierarchy && a != null && a.Enabled && b != null && b.Enabled && a != b;
            if (j.joint != null && (!want || j.joint.World == null || j.joint.BodyA != a || j.joint.BodyB != b))
            {
                RemoveJoint(j.joint);
                j.joint = null;
            }

            if (!want)
                return;
            if (j.joint == null)
            {
                j.joint = new DistanceJoint(a, b, AVector2.Zero, AVector2.Zero, false);
                j.joint.CollideConnected = j.collideConnected;
                world.Add(j.joint);
            }

            j.joint.Length = j.distance * Scale;
            j.joint.Frequency = j.frequency;
            j.joint.DampingRatio = j.dampingRatio;
        }

        /// <summary>Finds the collider pairs that began touching in this step and tells both sides once.</summary>
        private static void SendEnterMessages()
        {
            var now = new HashSet<(Collider2D, Collider2D)>();
            var fresh = new List<(Collider2D, Collider2D)>();
            foreach (Contact contact in world.ContactList)
            {
                var a = (Collider2D)contact.FixtureA.Tag;
                var b = (Collider2D)contact.FixtureB.Tag;
                if (!contact.IsTouching)
                    continue;
                now.Add((a, b));
                if (!touching.Contains((a, b)) && !touching.Contains((b, a)))
                    fresh.Add((a, b));
            }

            touching = now;
            foreach (var (a, b) in fresh)
            {
                if (a.isTrigger || b.isTrigger)
                {
                    Send(a, "OnTriggerEnter2D", b);
                    Send(b, "OnTriggerEnter2D", a);
                }
                else
                {
                    Send(a, "OnCollisionEnter2D", CollisionWith(b));
                    Send(b, "OnCollisionEnter2D", CollisionWith(a));
                }
            }
        }

        private static Collision2D CollisionWith(Collider2D other)
        {
            var rb = other.attachedRigidbody;
            return new Collision2D { gameObject = rb != null ? rb.gameObject : other.gameObject };
        }

        /// <summary>
        /// Sends to the scripts on the collider's object and, if it is another, on its body's object,
        /// unless an earlier message of this step has taken the object out of the scene.
        /// </summary>
        private static void Send(Collider2D collider, string message, object argument)
        {
            var go = collider.gameObject;
            var rb = collider.attachedRigidbody;
            if (go.activeInHierarchy)
                go.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
            if (rb != null && rb.gameObject != go && rb.gameObject.activeInHierarchy)
                rb.gameObject.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
        }
    }
}
