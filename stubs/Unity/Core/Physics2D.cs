// Stand-in for Unity (2D physics, plain): bodies integrate velocity; colliders are circles and
// axis-aligned boxes at transform.position (scale multiplies size/radius, rotation ignored). There is no
// collision response, only the trigger/collision messages and the overlap/linecast queries.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force,
        Impulse
    }

    public sealed class Rigidbody2D : Component
    {
        [NonSerialized] Vector2 velocity;
        public float mass = 1f;

        public Vector2 linearVelocity
        {
            get => velocity;
            set => velocity = value;
        }

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        /// <summary>Force: v += f/mass*fixedDeltaTime; Impulse: v += f/mass.</summary>
        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            // The force changes the velocity at once, so linearVelocity shows it straight away,
            // while Unity applies a Force-mode force during the next physics step.
            velocity += mode == ForceMode2D.Impulse ? force * (1f / mass) : force * (Time.fixedDeltaTime / mass);
        }

        /// <summary>
        /// Only the velocity is applied here, with no gravity and no drag, so a body with zero
        /// velocity never falls, unlike Unity, where gravityScale defaults to 1.
        /// </summary>
        internal void Integrate(float dt)
        {
            if (velocity.x != 0f || velocity.y != 0f)
            {
                transform.position += (Vector3)(velocity * dt);
            }
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        /// <summary>Other enabled colliders overlapping this one (not on the same object or body). The default
        /// ContactFilter2D leaves out trigger colliders (useTriggers is false).</summary>
        public int Overlap(ContactFilter2D contactFilter, Collider2D[] results)
        {
            int count = 0;
            if (!Physics2D.Live(this))
            {
                return 0;
            }
            foreach (Collider2D other in Physics2D.LiveColliders())
            {
                if (count >= results.Length)
                {
                    break;
                }
                if (other != this && other.gameObject != gameObject && !other.isTrigger
                    && (attachedRigidbody == null || other.attachedRigidbody != attachedRigidbody) && Physics2D.Overlaps(this, other))
                {
                    results[count++] = other;
                }
            }
            return count;
        }

        internal Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parentField)
                {
                    Rigidbody2D body = t.gameObject.GetComponent<Rigidbody2D>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        internal Vector2 Center => transform.position;
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            }
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        internal Vector2 HalfSize
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Vector2(Math.Abs(size.x * s.x) * 0.5f, Math.Abs(size.y * s.y) * 0.5f);
            }
        }
    }

    public class Collision2D
    {
        readonly Collider2D other;

        internal Collision2D(Collider2D other)
        {
            this.other = other;
        }

        /// <summary>The other collider.</summary>
        public Collider2D collider => other;

        /// <summary>The other side's GameObject: its Rigidbody2D's object when it has one, else the collider's (as Unity).</summary>
        public GameObject gameObject
        {
            get
            {
                Rigidbody2D body = other.attachedRigidbody;
                return body != null ? body.gameObject : other.gameObject;
            }
        }
    }

    public struct ContactFilter2D
    {
    }

    /// <summary>
    /// There is no implicit bool conversion here, so `if (hit)` does not compile, unlike Unity,
    /// where a hit converts to true when its collider is set.
    /// </summary>
    public struct RaycastHit2D
    {
        internal Collider2D hitCollider;
        internal float fraction;

        public Collider2D collider => hitCollider;
    }

    public static class Physics2D
    {
        static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();
        static readonly List<(Collider2D, Collider2D)> contactOrder = new List<(Collider2D, Collider2D)>();

        internal static bool Live(Collider2D c) => !c.destroyed && c.enabled && c.gameObject.activeInHierarchy;

        internal static List<Collider2D> LiveColliders()
        {
            List<Collider2D> list = new List<Collider2D>();
            foreach (Component c in Engine.components)
            {
                if (c is Collider2D col && Live(col))
                {
                    list.Add(col);
                }
            }
            return list;
        }

        internal static bool Overlaps(Collider2D a, Collider2D b)
        {
            if (a is CircleCollider2D ca)
            {
                if (b is CircleCollider2D cb)
                {
                    float r = ca.WorldRadius + cb.WorldRadius;
                    Vector2 d = ca.Center - cb.Center;
                    return d.x * d.x + d.y * d.y < r * r;
                }
                return b is BoxCollider2D bb && CircleBox(ca.Center, ca.WorldRadius, bb);
            }
            if (a is BoxCollider2D ba)
            {
                if (b is CircleCollider2D cb)
                {
                    return CircleBox(cb.Center, cb.WorldRadius, ba);
                }
                if (b is BoxCollider2D bb)
                {
                    Vector2 d = ba.Center - bb.Center;
                    Vector2 h1 = ba.HalfSize;
                    Vector2 h2 = bb.HalfSize;
                    return Math.Abs(d.x) < h1.x + h2.x && Math.Abs(d.y) < h1.y + h2.y;
                }
            }
            return false;
        }

        static bool CircleBox(Vector2 center, float radius, BoxCollider2D box)
        {
            Vector2 c = box.Center;
            Vector2 h = box.HalfSize;
            float dx = center.x - Math.Clamp(center.x, c.x - h.x, c.x + h.x);
            float dy = center.y - Math.Clamp(center.y, c.y - h.y, c.y + h.y);
            return dx * dx + dy * dy < radius * radius;
        }

        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results)
        {
            int count = 0;
            foreach (Collider2D c in LiveColliders())
            {
                if (count >= results.Length)
                {
                    break;
                }
                bool hit = c is CircleCollider2D cc
                    ? (cc.Center - point).magnitude < cc.WorldRadius + radius
                    : c is BoxCollider2D bc && CircleBox(point, radius, bc);
                if (hit)
                {
                    results[count++] = c;
                }
            }
            return count;
        }

        /// <summary>Colliders the segment touches (triggers and the ones it starts in included), nearest first.</summary>
        public static int LinecastNonAlloc(Vector2 start, Vector2 end, RaycastHit2D[] results)
        {
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            Vector2 d = end - start;
            foreach (Collider2D c in LiveColliders())
            {
                float t;
                if (c is CircleCollider2D cc ? SegmentCircle(start, d, cc.Center, cc.WorldRadius, out t)
                    : c is BoxCollider2D bc && SegmentBox(start, d, bc.Center, bc.HalfSize, out t))
                {
                    hits.Add(new RaycastHit2D { hitCollider = c, fraction = t });
                }
            }
            int count = Math.Min(hits.Count, results.Length);
            int n = 0;
            foreach (RaycastHit2D hit in hits.OrderBy(h => h.fraction))
            {
                if (n == count)
                {
                    break;
                }
                results[n++] = hit;
            }
            return count;
        }

        static bool SegmentCircle(Vector2 s, Vector2 d, Vector2 c, float r, out float t)
        {
            Vector2 f = s - c;
            float a = Vector2.Dot(d, d);
            float cc = Vector2.Dot(f, f) - r * r;
            t = 0f;
            if (cc <= 0f)
            {
                return true;
            }
            if (a < 1e-12f)
            {
                return false;
            }
            float b = 2f * Vector2.Dot(f, d);
            float disc = b * b - 4f * a * cc;
            if (disc < 0f)
            {
                return false;
            }
            t = (-b - (float)Math.Sqrt(disc)) / (2f * a);
            return t >= 0f && t <= 1f;
        }

        static bool SegmentBox(Vector2 s, Vector2 d, Vector2 c, Vector2 h, out float t)
        {
            float tmin = 0f;
            float tmax = 1f;
            t = 0f;
            for (int axis = 0; axis < 2; axis++)
            {
                float o = axis == 0 ? s.x : s.y;
                float dir = axis == 0 ? d.x : d.y;
                float lo = (axis == 0 ? c.x - h.x : c.y - h.y);
                float hi = (axis == 0 ? c.x + h.x : c.y + h.y);
                if (Math.Abs(dir) < 1e-12f)
                {
                    if (o < lo || o > hi)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo - o) / dir;
                float t2 = (hi - o) / dir;
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
                if (tmin > tmax)
                {
                    return false;
                }
            }
            t = tmin;
            return true;
        }

        /// <summary>One fixed step: integrate bodies, then Enter/Stay/Exit messages for every touching pair.</summary>
        internal static void Step(float dt)
        {
            foreach (Component c in Engine.components.ToArray())
            {
                if (c is Rigidbody2D body && !body.destroyed && body.gameObject.activeInHierarchy)
                {
                    body.Integrate(dt);
                }
            }
            List<Collider2D> live = LiveColliders();
            List<(Collider2D, Collider2D)> now = new List<(Collider2D, Collider2D)>();
            HashSet<(Collider2D, Collider2D)> nowSet = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < live.Count; i++)
            {
                Collider2D a = live[i];
                Rigidbody2D ba = a.attachedRigidbody;
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider2D b = live[j];
                    Rigidbody2D bb = b.attachedRigidbody;
                    if (a.gameObject == b.gameObject || ba == bb)
                    {
                        continue;
                    }
                    if (Overlaps(a, b))
                    {
                        now.Add((a, b));
                        nowSet.Add((a, b));
                    }
                }
            }
            foreach ((Collider2D a, Collider2D b) in now)
            {
                bool stay = contacts.Contains((a, b));
                Deliver(a, b, stay ? "Stay2D" : "Enter2D");
            }
            foreach ((Collider2D a, Collider2D b) in contactOrder)
            {
                if (!nowSet.Contains((a, b)))
                {
                    Deliver(a, b, "Exit2D");
                }
            }
            contacts = nowSet;
            contactOrder.Clear();
            contactOrder.AddRange(now);
        }

        static void Deliver(Collider2D a, Collider2D b, string phase)
        {
            bool trigger = a.isTrigger || b.isTrigger;
            DeliverTo(a, b, trigger, phase);
            DeliverTo(b, a, trigger, phase);
        }

        /// <summary>To the collider's object and, when its body is on a parent, to the body's object too; disabled
        /// MonoBehaviours receive them as well (as in Unity).</summary>
        static void DeliverTo(Collider2D self, Collider2D other, bool trigger, string phase)
        {
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
            object arg = trigger ? other : new Collision2D(other);
            if (self.destroyed)
            {
                return;
            }
            Rigidbody2D body = self.attachedRigidbody;
            SendToObject(self.gameObject, message, arg);
            if (body != null && body.gameObject != self.gameObject)
            {
                SendToObject(body.gameObject, message, arg);
            }
        }

        static void SendToObject(GameObject go, string message, object arg)
        {
            if (!go.destroyed)
            {
                go.SendMessage(message, arg);
            }
        }

        internal static void Reset()
        {
            contacts.Clear();
            contactOrder.Clear();
        }
    }
}
