// Stand-in for the Unity engine (not Unity's code): plain 2D physics (velocity moves, box overlaps, raycast).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        [NonSerialized] private Vector2 m_velocity;

        public Vector2 velocity { get { return m_velocity; } set { m_velocity = value; } }

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }
    }

    public class Collider2D : Behaviour
    {
        private bool m_isTrigger;
        private Vector2 m_offset;

        public bool isTrigger { get { return m_isTrigger; } set { m_isTrigger = value; } }
        public Vector2 offset { get { return m_offset; } set { m_offset = value; } }
        public Rigidbody2D attachedRigidbody { get { return m_gameObject.GetComponentInParent<Rigidbody2D>(); } }

        internal virtual bool GetWorldBox(out Vector2 min, out Vector2 max)
        {
            min = max = transform.position;
            return false;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        private Vector2 m_size = Vector2.one;

        public Vector2 size { get { return m_size; } set { m_size = value; } }

        // Position + offset * lossyScale, size * |lossyScale| (rotation ignored).
        internal override bool GetWorldBox(out Vector2 min, out Vector2 max)
        {
            Vector3 p = transform.position;
            Vector3 s = transform.lossyScale;
            Vector2 c = new Vector2(p.x + offset.x * s.x, p.y + offset.y * s.y);
            Vector2 half = new Vector2(Math.Abs(m_size.x * s.x) / 2f, Math.Abs(m_size.y * s.y) / 2f);
            min = c - half;
            max = c + half;
            return true;
        }
    }

    public class Collision2D
    {
        private readonly Collider2D m_collider;
        private readonly Collider2D m_otherCollider;

        internal Collision2D(Collider2D collider, Collider2D otherCollider)
        {
            m_collider = collider;
            m_otherCollider = otherCollider;
        }

        public Collider2D collider { get { return m_collider; } }
        public Collider2D otherCollider { get { return m_otherCollider; } }
        public GameObject gameObject { get { return m_collider.gameObject; } }
    }

    public struct RaycastHit2D
    {
        private Collider2D m_collider;
        private Vector2 m_point;
        private float m_distance;

        internal RaycastHit2D(Collider2D collider, Vector2 point, float distance)
        {
            m_collider = collider;
            m_point = point;
            m_distance = distance;
        }

        public Collider2D collider { get { return m_collider; } }
        public Vector2 point { get { return m_point; } }
        public float distance { get { return m_distance; } }

        public static implicit operator bool(RaycastHit2D hit) { return hit.m_collider != null; }
    }

    public static class Physics2D
    {
        private sealed class Contact
        {
            public Collider2D a;
            public Collider2D b;
            public bool trigger;
        }

        private static readonly Dictionary<(int, int), Contact> s_contacts = new Dictionary<(int, int), Contact>();

        /// <summary>
        /// The default mask ~0 includes every layer here; Unity's default mask leaves out the
        /// Ignore Raycast layer.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = ~0)
        {
            Vector2 dir = direction.normalized;
            RaycastHit2D best = default(RaycastHit2D);
            if (dir == Vector2.zero)
            {
                return best;
            }
            float bestT = distance;
            foreach (Collider2D c in LiveColliders())
            {
                Vector2 min, max;
                if (((1 << c.gameObject.layer) & layerMask) == 0 || !c.GetWorldBox(out min, out max))
                {
                    continue;
                }
                float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
                if (!Slab(origin.x, dir.x, min.x, max.x, ref tMin, ref tMax) || !Slab(origin.y, dir.y, min.y, max.y, ref tMin, ref tMax))
                {
                    continue;
                }
                float t = Math.Max(tMin, 0f);
                if (tMax < t || t > bestT || (t == bestT && best.collider != null))
                {
                    continue;
                }
                bestT = t;
                best = new RaycastHit2D(c, origin + dir * t, t);
            }
            return best;
        }

        private static bool Slab(float o, float d, float min, float max, ref float tMin, ref float tMax)
        {
            if (Math.Abs(d) < 1e-12f)
            {
                return o >= min && o <= max;
            }
            float t1 = (min - o) / d, t2 = (max - o) / d;
            tMin = Math.Max(tMin, Math.Min(t1, t2));
            tMax = Math.Min(tMax, Math.Max(t1, t2));
            return tMin <= tMax;
        }

        private static List<Collider2D> LiveColliders()
        {
            List<Collider2D> list = new List<Collider2D>();
            foreach (GameObject go in Engine.s_objects)
            {
                if (go.isLive)
                {
                    foreach (Component c in go.m_components)
                    {
                        if (c is Collider2D col && col.enabled && !col.m_dying)
                        {
                            list.Add(col);
                        }
                    }
                }
            }
            return list;
        }

        // One physics step: bodies move by velocity, then box overlaps start or end contacts.
        internal static void Simulate(float dt)
        {
            foreach (GameObject go in Engine.s_objects.ToArray())
            {
                if (go.isLive)
                {
                    Rigidbody2D rb = go.GetComponent<Rigidbody2D>();
                    // Bodies here only move by their set velocity; unlike Unity, there is no
                    // gravity, drag, mass or force.
                    if (rb != null && (rb.velocity.x != 0f || rb.velocity.y != 0f))
                    {
                        rb.transform.position += (Vector3)(rb.velocity * dt);
                    }
                }
            }
            List<Collider2D> colliders = LiveColliders();
            int n = colliders.Count;
            Vector2[] mins = new Vector2[n], maxs = new Vector2[n];
            bool[] boxed = new bool[n];
            Rigidbody2D[] bodies = new Rigidbody2D[n];
            for (int i = 0; i < n; i++)
            {
                boxed[i] = colliders[i].GetWorldBox(out mins[i], out maxs[i]);
                bodies[i] = colliders[i].attachedRigidbody;
            }
            HashSet<(int, int)> touching = new HashSet<(int, int)>();
            List<Contact> started = new List<Contact>();
            for (int i = 0; i < n; i++)
            {
                for (int j = i + 1; j < n; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    // Pairs are tested here whether or not either collider has a Rigidbody2D, and
                    // overlapping solid colliders are never pushed apart; in Unity, two colliders
                    // that both lack a Rigidbody2D raise no contact messages, and solid overlaps
                    // are resolved.
                    if (!boxed[i] || !boxed[j] || ReferenceEquals(a.m_gameObject, b.m_gameObject)
                        || (bodies[i] != null && ReferenceEquals(bodies[i], bodies[j]))
                        || mins[i].x >= maxs[j].x || mins[j].x >= maxs[i].x || mins[i].y >= maxs[j].y || mins[j].y >= maxs[i].y)
                    {
                        continue;
                    }
                    (int, int) key = Key(a, b);
                    touching.Add(key);
                    if (!s_contacts.ContainsKey(key))
                    {
                        Contact contact = new Contact { a = a, b = b, trigger = a.isTrigger || b.isTrigger };
                        s_contacts[key] = contact;
                        started.Add(contact);
                    }
                }
            }
            List<Contact> ended = new List<Contact>();
            foreach (KeyValuePair<(int, int), Contact> pair in s_contacts)
            {
                if (!touching.Contains(pair.Key))
                {
                    ended.Add(pair.Value);
                }
            }
            foreach (Contact c in ended)
            {
                s_contacts.Remove(Key(c.a, c.b));
                Notify(c, false);
            }
            foreach (Contact c in started)
            {
                Notify(c, true);
            }
        }

        // Ends the contacts of colliders being destroyed; the side that stays is told.
        internal static void ReleaseDyingContacts()
        {
            List<Contact> ended = new List<Contact>();
            foreach (Contact c in s_contacts.Values)
            {
                if (c.a.m_dying || c.b.m_dying)
                {
                    ended.Add(c);
                }
            }
            foreach (Contact c in ended)
            {
                s_contacts.Remove(Key(c.a, c.b));
                Notify(c, false);
            }
        }

        internal static void ClearContacts() { s_contacts.Clear(); }

        private static (int, int) Key(Collider2D a, Collider2D b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? (x, y) : (y, x);
        }

        private static void Notify(Contact c, bool enter)
        {
            // Only Enter and Exit messages exist in this stub; Unity also sends OnCollisionStay2D
            // and OnTriggerStay2D on each physics step while a contact lasts.
            string message = (c.trigger ? "OnTrigger" : "OnCollision") + (enter ? "Enter2D" : "Exit2D");
            Deliver(c.a, c.b, message, c.trigger);
            Deliver(c.b, c.a, message, c.trigger);
        }

        // Sent to every MonoBehaviour of the object, enabled or not, as Unity does.
        private static void Deliver(Collider2D self, Collider2D other, string message, bool trigger)
        {
            GameObject go = self.m_gameObject;
            if (self.m_dying || go.m_destroyed || !go.activeInHierarchy || go.isPrefab)
            {
                return;
            }
            object arg = trigger ? (object)other : new Collision2D(other, self);
            foreach (Component comp in go.m_components.ToArray())
            {
                if (comp is MonoBehaviour mb && !mb.m_destroyed && mb.m_awoken)
                {
                    Engine.Send(mb, message, arg);
                }
            }
        }
    }
}
