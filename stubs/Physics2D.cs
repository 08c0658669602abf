// Stand-in for Unity's 2D physics (UnityEngine), kept plain: colliders are world-space boxes,
// tested for overlap once a frame; triggers get Enter / Stay / Exit, solid pairs get
// OnCollisionEnter2D; a Dynamic body falls with gravity and stops on a solid collider. Not Unity's
// code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        [NonSerialized] static int _ids;
        [NonSerialized] internal readonly int id = ++_ids;
        public bool isTrigger;
        public Vector2 offset;

        internal abstract void Box(out Vector2 min, out Vector2 max);

        /// <summary>The Rigidbody2D that this collider moves with: the nearest in its parents.</summary>
        internal Rigidbody2D body
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Rigidbody2D>() is Rigidbody2D b) return b;
                return null;
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal override void Box(out Vector2 min, out Vector2 max)
        {
            min = new Vector2(float.MaxValue, float.MaxValue);
            max = new Vector2(float.MinValue, float.MinValue);
            // The four corners go through the full transform, but only their axis-aligned bounds
            // are kept, so a rotated box overlaps more area than Unity's box shape does.
            foreach (var (sx, sy) in new[] { (-1, -1), (-1, 1), (1, -1), (1, 1) })
            {
                Vector3 p = transform.TransformPoint(new Vector3(offset.x + sx * size.x / 2, offset.y + sy * size.y / 2, 0));
                min = new Vector2(Math.Min(min.x, p.x), Math.Min(min.y, p.y));
                max = new Vector2(Math.Max(max.x, p.x), Math.Max(max.y, p.y));
            }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override void Box(out Vector2 min, out Vector2 max)
        {
            Vector3 c = transform.TransformPoint(offset);
            Vector3 s = transform.lossyScale;
            // The circle is tested as the square around it, so diagonal near misses count as
            // contacts, unlike Unity's circular shape.
            float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            min = new Vector2(c.x - r, c.y - r);
            max = new Vector2(c.x + r, c.y + r);
        }
    }

    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        public Vector2 velocity;
        public float gravityScale = 1;
    }

    public class Collision2D
    {
        public Collider2D collider { get; }
        public GameObject gameObject { get; }
        public Transform transform => gameObject.transform;

        internal Collision2D(Collider2D other)
        {
            collider = other;
            Rigidbody2D body = other.body;
            gameObject = body != null ? body.gameObject : other.gameObject;
        }
    }

    internal static class Physics2D
    {
        const float Gravity = -9.81f, Touch = 0.01f;
        static Dictionary<(int, int), (Collider2D a, Collider2D b, bool trigger)> _pairs =
            new Dictionary<(int, int), (Collider2D, Collider2D, bool)>();

        internal static void Clear() => _pairs.Clear();

        static List<Collider2D> Colliders() => Host.objects.Where(g => g.activeInHierarchy)
            .SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.enabled).ToList();

        static bool Overlap(Vector2 amin, Vector2 amax, Vector2 bmin, Vector2 bmax, float slack) =>
            amin.x < bmax.x + slack && bmin.x < amax.x + slack && amin.y < bmax.y + slack && bmin.y < amax.y + slack;

        static bool Overlap(Collider2D a, Collider2D b, float slack)
        {
            a.Box(out Vector2 amin, out Vector2 amax);
            b.Box(out Vector2 bmin, out Vector2 bmax);
            return Overlap(amin, amax, bmin, bmax, slack);
        }

        /// <summary>The collider under a world point, the nearest to the camera first.</summary>
        internal static Collider2D ColliderAt(Vector3 point)
        {
            Collider2D found = null;
            foreach (Collider2D c in Colliders())
            {
                c.Box(out Vector2 min, out Vector2 max);
                if (point.x < min.x || point.x > max.x || point.y < min.y || point.y > max.y) continue;
                if (found == null || c.transform.position.z <= found.transform.position.z) found = c;
            }
            return found;
        }

        internal static void Step(float dt)
        {
            List<Collider2D> colliders = Colliders();
            foreach (Rigidbody2D body in Host.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Rigidbody2D>()).ToList())
                if (body.bodyType == RigidbodyType2D.Dynamic) Fall(body, dt, colliders);

            var boxes = new (Vector2 min, Vector2 max, Rigidbody2D body)[colliders.Count];
            for (int i = 0; i < colliders.Count; i++)
            {
                colliders[i].Box(out boxes[i].min, out boxes[i].max);
                boxes[i].body = colliders[i].body;
            }
            var now = new Dictionary<(int, int), (Collider2D a, Collider2D b, bool trigger)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    var (amin, amax, ab) = boxes[i];
                    var (bmin, bmax, bb) = boxes[j];
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (a.gameObject == b.gameObject || (ab != null && ab == bb)) continue;
                    // Pairs are reported even when neither collider has a Rigidbody2D, whereas
                    // Unity reports no contact between two colliders that have no body.
                    if (Overlap(amin, amax, bmin, bmax, trigger ? 0 : Touch))
                        now[(Math.Min(a.id, b.id), Math.Max(a.id, b.id))] = (a, b, trigger);
                }
            var before = _pairs;
            _pairs = now;
            foreach (var (key, p) in now)
            {
                bool known = before.TryGetValue(key, out var old) && old.trigger == p.trigger;
                if (p.trigger) Both(p.a, p.b, known ? "OnTriggerStay2D" : "OnTriggerEnter2D");
                else if (!known)
                {
                    // Only the start of a solid contact is sent; Unity also sends
                    // OnCollisionStay2D and OnCollisionExit2D.
                    Deliver(p.a, "OnCollisionEnter2D", new Collision2D(p.b));
                    Deliver(p.b, "OnCollisionEnter2D", new Collision2D(p.a));
                }
            }
            foreach (var (key, p) in before)
                if (p.trigger && !(now.TryGetValue(key, out var still) && still.trigger)) Both(p.a, p.b, "OnTriggerExit2D");
        }

        static void Both(Collider2D a, Collider2D b, string message)
        {
            Deliver(a, message, b);
            Deliver(b, message, a);
        }

        /// <summary>To the collider's object, and to its Rigidbody2D's object when that is another.</summary>
        static void Deliver(Collider2D to, string message, object other)
        {
            if (to.IsDestroyed) return;
            Host.Send(to.gameObject, message, other);
            Rigidbody2D body = to.body;
            if (body != null && body.gameObject != to.gameObject) Host.Send(body.gameObject, message, other);
        }

        static void Fall(Rigidbody2D body, float dt, List<Collider2D> colliders)
        {
            var own = colliders.Where(c => !c.isTrigger && c.body == body).ToList();
            var bottoms = own.Select(c => { c.Box(out Vector2 min, out _); return min.y; }).ToList();
            body.velocity = new Vector2(body.velocity.x, body.velocity.y + Gravity * body.gravityScale * dt);
            body.transform.position += (Vector3)(body.velocity * dt);
            float push = 0;
            for (int i = 0; i < own.Count; i++)
                foreach (Collider2D other in colliders)
                {
                    if (other.isTrigger || other.body == body || !Overlap(own[i], other, 0)) continue;
                    other.Box(out _, out Vector2 top);
                    own[i].Box(out Vector2 bottom, out _);
                    if (bottoms[i] >= top.y - Touch) push = Math.Max(push, top.y - bottom.y);
                }
            // Overlaps are resolved only by lifting the body onto what is under it, and both
            // velocity components are set to zero, so there is no sideways blocking and no bodies
            // pushing each other as in Unity.
            if (push <= 0) return;
            body.transform.position += new Vector3(0, push, 0);
            body.velocity = Vector2.zero;
        }
    }
}
