// Stand-in for UnityEngine's Physics2D simulation step (engine not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Physics2D
    {
        /// <summary>Solid colliders closer than this count as touching for collision messages.</summary>
        const float ContactSkin = 0.01f;

        /// <summary>Friction of the default physics material, which every pair of colliders here has.</summary>
        const float Friction = 0.4f;

        // Pairs touching at the end of the last step, in the order they were found.
        static readonly List<Contact> s_Contacts = new List<Contact>();
        static readonly Dictionary<ColliderPair, Contact> s_ContactIndex = new Dictionary<ColliderPair, Contact>();

        /// <summary>
        /// One fixed step, called by the Engine after FixedUpdate: moves the bodies, then sends the
        /// trigger and collision Enter/Stay/Exit messages of the pairs that began, go on or ended.
        /// </summary>
        internal static void Simulate(float dt)
        {
            s_IgnoredPairs.RemoveWhere(p => p.HasDestroyed());

            List<Entry> entries = Snapshot();
            Dictionary<Rigidbody2D, List<Entry>> byBody = new Dictionary<Rigidbody2D, List<Entry>>(ReferenceEqualityComparer.Instance);
            foreach (Entry e in entries)
            {
                if (e.moves)
                {
                    List<Entry> list;
                    if (!byBody.TryGetValue(e.body, out list))
                    {
                        list = new List<Entry>();
                        byBody.Add(e.body, list);
                    }
                    list.Add(e);
                }
            }
            List<Entry> none = new List<Entry>();
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                if (body == null || !body.simulated || body.bodyType == RigidbodyType2D.Static)
                {
                    continue;
                }
                List<Entry> own;
                StepBody(body, dt, byBody.TryGetValue(body, out own) ? own : none, entries);
            }

            // A body moved inside another body's hierarchy carries that one's colliders along too.
            foreach (Entry e in entries)
            {
                if (e.moves)
                {
                    e.Refresh();
                }
            }

            List<Contact> contacts = FindContacts(entries);
            List<Message> messages = new List<Message>();
            Dictionary<ColliderPair, Contact> index = new Dictionary<ColliderPair, Contact>();
            foreach (Contact c in contacts)
            {
                index[c.key] = c;
            }
            foreach (Contact old in s_Contacts)
            {
                Contact now;
                if (!index.TryGetValue(old.key, out now) || now.isTrigger != old.isTrigger)
                {
                    Queue(messages, old, "Exit");
                }
            }
            foreach (Contact c in contacts)
            {
                Contact old;
                bool goesOn = s_ContactIndex.TryGetValue(c.key, out old) && old.isTrigger == c.isTrigger;
                Queue(messages, c, goesOn ? "Stay" : "Enter");
            }
            s_Contacts.Clear();
            s_Contacts.AddRange(contacts);
            s_ContactIndex.Clear();
            foreach (KeyValuePair<ColliderPair, Contact> pair in index)
            {
                s_ContactIndex.Add(pair.Key, pair.Value);
            }

            foreach (Message m in messages)
            {
                if (m.receiver == null || !m.receiver.activeInHierarchy)
                {
                    continue;
                }
                m.receiver.SendMessage(m.method, m.argument, SendMessageOptions.DontRequireReceiver);
            }
        }

        static void StepBody(Rigidbody2D body, float dt, List<Entry> own, List<Entry> entries)
        {
            bool dynamic = body.bodyType == RigidbodyType2D.Dynamic;
            Vector2 v = body.velocity;
            if (dynamic)
            {
                float invMass = 1f / body.mass;
                float vx = v.x + (s_Gravity.x * body.gravityScale + body.m_PendingForce.x * invMass) * dt;
                float vy = v.y + (s_Gravity.y * body.gravityScale + body.m_PendingForce.y * invMass) * dt;
                if (body.drag > 0f)
                {
                    float damping = 1f / (1f + dt * body.drag);
                    vx *= damping;
                    vy *= damping;
                }
                v = new Vector2(vx, vy);
            }
            body.m_PendingForce = Vector2.zero;

            Transform t = body.transform;
            Vector3 start = t.position;
            if (dynamic)
            {
                Vector2 push = PushOut(own, entries);
                if (push.x != 0f || push.y != 0f)
                {
                    t.position = start = start + (Vector3)push;
                    foreach (Entry e in own)
                    {
                        e.Offset(push.x, push.y);
                    }
                    // It no longer moves on into what it was pushed out of.
                    float into = v.x * push.x + v.y * push.y;
                    if (into < 0f)
                    {
                        v -= push * (into / (push.x * push.x + push.y * push.y));
                    }
                }
            }
            float dx = v.x * dt;
            float dy = v.y * dt;

            if (dynamic)
            {
                bool blocked;
                dx = Sweep(own, entries, body, 0, dx, out blocked);
                if (blocked)
                {
                    v = new Vector2(0f, v.y);
                }
                foreach (Entry e in own)
                {
                    e.Offset(dx, 0f);
                }
                dy = Sweep(own, entries, body, 1, dy, out blocked);
                if (blocked)
                {
                    // Resting on something, the body's weight presses on it: friction slows its sliding.
                    float slowing = v.y < 0f ? Friction * -v.y : 0f;
                    v = new Vector2(Math.Sign(v.x) * Math.Max(Math.Abs(v.x) - slowing, 0f), 0f);
                }
                body.velocity = v;
            }

            if (dx != 0f || dy != 0f)
            {
                t.position = new Vector3(start.x + dx, start.y + dy, start.z);
            }
            float turn = body.angularVelocity * dt;
            if (!body.freezeRotation && turn != 0f)
            {
                t.rotation = Quaternion.AngleAxis(turn, Vector3.forward) * t.rotation;
            }
            foreach (Entry e in own)
            {
                e.Refresh();
            }
        }

        /// <summary>
        /// How far up the body must move to stand on the solid that does not move (the floor, a platform) it has sunk
        /// deepest into, when its shortest way out is up; zero when there is none. Other overlaps are left to separate
        /// by themselves, as the bosses' code walks them under the platform and past the walls.
        /// </summary>
        static Vector2 PushOut(List<Entry> own, List<Entry> entries)
        {
            Vector2 push = Vector2.zero;
            float deepest = -Geometry2D.Epsilon;
            foreach (Entry mine in own)
            {
                if (mine.isTrigger)
                {
                    continue;
                }
                foreach (Entry other in entries)
                {
                    if (other.isTrigger || other.moves || other.maxX < mine.minX
                        || other.minX > mine.maxX || other.maxY < mine.minY || other.minY > mine.maxY || Ignored(mine, other))
                    {
                        continue;
                    }
                    foreach (Shape2D a in mine.shapes)
                    {
                        foreach (Shape2D b in other.shapes)
                        {
                            float nx, ny, px, py;
                            float d = Geometry2D.Distance(a, b, out nx, out ny, out px, out py);
                            if (d < deepest && ny > 0f)
                            {
                                deepest = d;
                                push = new Vector2(-d * nx, -d * ny);
                            }
                        }
                    }
                }
            }
            return push;
        }

        /// <summary>
        /// How far the body's solid colliders can go along one axis, up to delta, before touching a solid
        /// collider of something else. Pairs that already overlap do not block (so they can separate).
        /// </summary>
        static float Sweep(List<Entry> own, List<Entry> entries, Rigidbody2D body, int axis, float delta, out bool blocked)
        {
            blocked = false;
            if (delta == 0f)
            {
                return 0f;
            }
            float sign = delta > 0f ? 1f : -1f;
            float allowed = Math.Abs(delta);
            foreach (Entry mine in own)
            {
                if (mine.isTrigger)
                {
                    continue;
                }
                // The region this collider sweeps through, to pass over far colliders cheaply.
                float e = Geometry2D.Epsilon;
                float minX = mine.minX - (axis == 0 && sign < 0f ? allowed : 0f) - e;
                float maxX = mine.maxX + (axis == 0 && sign > 0f ? allowed : 0f) + e;
                float minY = mine.minY - (axis == 1 && sign < 0f ? allowed : 0f) - e;
                float maxY = mine.maxY + (axis == 1 && sign > 0f ? allowed : 0f) + e;
                for (int k = 0; k < entries.Count; k++)
                {
                    Entry other = entries[k];
                    if (other.isTrigger || other.maxX < minX || other.minX > maxX || other.maxY < minY || other.minY > maxY)
                    {
                        continue;
                    }
                    if (ReferenceEquals(other.body, body) || Ignored(mine, other))
                    {
                        continue;
                    }
                    for (int i = 0; i < mine.shapes.Count; i++)
                    {
                        for (int j = 0; j < other.shapes.Count; j++)
                        {
                            float gap = Geometry2D.Gap(mine.shapes[i], other.shapes[j], axis, sign);
                            if (gap < -Geometry2D.Epsilon || gap >= allowed)
                            {
                                continue;
                            }
                            allowed = Math.Max(gap, 0f);
                            blocked = true;
                        }
                    }
                }
            }
            return sign * allowed;
        }

        /// <summary>
        /// Overlapping pairs (triggers: at least one non-static body) and touching solid pairs (at least
        /// one dynamic body), skipping pairs on the same body and ignored pairs.
        /// </summary>
        static List<Contact> FindContacts(List<Entry> entries)
        {
            // Sweep and prune along x: entries in order of their left edge (then of discovery).
            int[] order = new int[entries.Count];
            for (int i = 0; i < order.Length; i++)
            {
                order[i] = i;
            }
            Array.Sort(order, (p, q) =>
            {
                int byX = entries[p].minX.CompareTo(entries[q].minX);
                return byX != 0 ? byX : p.CompareTo(q);
            });

            List<Contact> contacts = new List<Contact>();
            for (int i = 0; i < order.Length; i++)
            {
                Entry a = entries[order[i]];
                float reach = a.maxX + ContactSkin;
                for (int j = i + 1; j < order.Length; j++)
                {
                    Entry b = entries[order[j]];
                    if (b.minX > reach)
                    {
                        break;
                    }
                    if (!a.moves && !b.moves)
                    {
                        continue;
                    }
                    if (ReferenceEquals(a.body, b.body))
                    {
                        continue;
                    }
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && !a.dynamic && !b.dynamic)
                    {
                        continue;
                    }
                    float limit = trigger ? Geometry2D.Epsilon : ContactSkin;
                    if (a.minY > b.maxY + limit || b.minY > a.maxY + limit || b.minX > a.maxX + limit)
                    {
                        continue;
                    }
                    if (Ignored(a, b))
                    {
                        continue;
                    }
                    Contact best = null;
                    for (int si = 0; si < a.shapes.Count; si++)
                    {
                        Shape2D sa = a.shapes[si];
                        for (int sj = 0; sj < b.shapes.Count; sj++)
                        {
                            Shape2D sb = b.shapes[sj];
                            if (sa.MinX > sb.MaxX + limit || sb.MinX > sa.MaxX + limit || sa.MinY > sb.MaxY + limit || sb.MinY > sa.MaxY + limit)
                            {
                                continue;
                            }
                            float nx;
                            float ny;
                            float px;
                            float py;
                            float d = Geometry2D.Distance(sa, sb, out nx, out ny, out px, out py);
                            if (d <= limit && (best == null || d < best.separation))
                            {
                                if (best == null)
                                {
                                    best = new Contact(a, b, trigger);
                                }
                                best.separation = d;
                            }
                        }
                    }
                    if (best != null)
                    {
                        contacts.Add(best);
                    }
                }
            }
            return contacts;
        }

        /// <summary>
        /// Queues the message of that phase for both sides: each collider's object gets it, and so does its
        /// body's object when that is another one. Triggers pass the other collider, collisions a
        /// Collision2D seen from the receiving side.
        /// </summary>
        static void Queue(List<Message> messages, Contact c, string phase)
        {
            string method = (c.isTrigger ? "OnTrigger" : "OnCollision") + phase + "2D";
            QueueSide(messages, method, c, c.a, c.b);
            QueueSide(messages, method, c, c.b, c.a);
        }

        static void QueueSide(List<Message> messages, string method, Contact c, Entry self, Entry other)
        {
            // A destroyed collider's own object gets nothing (the dispatch skips it), its body's object still does.
            object argument;
            if (c.isTrigger)
            {
                argument = other.collider;
            }
            else
            {
                Collision2D collision = new Collision2D();
                collision.m_Collider = other.collider;
                argument = collision;
            }
            messages.Add(new Message(self.gameObject, method, argument));
            if (self.body != null && !ReferenceEquals(self.body.gameObject, self.gameObject))
            {
                messages.Add(new Message(self.body.gameObject, method, argument));
            }
        }

        /// <summary>A touching pair.</summary>
        sealed class Contact
        {
            public readonly Entry a;
            public readonly Entry b;
            public readonly ColliderPair key;
            public readonly bool isTrigger;
            public float separation;

            public Contact(Entry a, Entry b, bool isTrigger)
            {
                this.a = a;
                this.b = b;
                this.isTrigger = isTrigger;
                key = new ColliderPair(a.collider, b.collider);
            }
        }

        readonly struct Message
        {
            public readonly GameObject receiver;
            public readonly string method;
            public readonly object argument;

            public Message(GameObject receiver, string method, object argument)
            {
                this.receiver = receiver;
                this.method = method;
                this.argument = argument;
            }
        }
    }
}
