// Stand-in for UnityEngine's Physics2D (engine not available here): settings, queries and ignore rules.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// 2D physics over the live colliders (boxes and circles in world space). Queries honour the layer
    /// mask (bit 1 &lt;&lt; gameObject.layer) and hit triggers; casts return the nearest hit.
    /// The step itself is in Physics2D.Simulate.cs.
    /// </summary>
    public static partial class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        static readonly Vector2 s_DefaultGravity = new Vector2(0f, -9.81f);
        static Vector2 s_Gravity = s_DefaultGravity;
        static bool s_QueriesHitTriggers = true;
        static readonly HashSet<ColliderPair> s_IgnoredPairs = new HashSet<ColliderPair>();
        // Bit j of s_IgnoredLayers[i]: layers i and j do not interact.
        static readonly uint[] s_IgnoredLayers = new uint[32];

        static Physics2D()
        {
            Engine.WorldReset += ResetWorld;
        }

        public static Vector2 gravity
        {
            get { return s_Gravity; }
            set { s_Gravity = value; }
        }

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2)
        {
            IgnoreCollision(collider1, collider2, true);
        }

        /// <summary>Stops (or restores) all contact between two colliders: no blocking, no messages.</summary>
        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore)
        {
            if (collider1 == null || collider2 == null)
            {
                return;
            }
            ColliderPair key = new ColliderPair(collider1, collider2);
            if (ignore)
            {
                s_IgnoredPairs.Add(key);
            }
            else
            {
                s_IgnoredPairs.Remove(key);
            }
        }

        public static void IgnoreLayerCollision(int layer1, int layer2)
        {
            IgnoreLayerCollision(layer1, layer2, true);
        }

        /// <summary>Layer collision matrix: colliders on those two layers do not interact.</summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            CheckLayer(layer1, "layer1");
            CheckLayer(layer2, "layer2");
            if (ignore)
            {
                s_IgnoredLayers[layer1] |= 1u << layer2;
                s_IgnoredLayers[layer2] |= 1u << layer1;
            }
            else
            {
                s_IgnoredLayers[layer1] &= ~(1u << layer2);
                s_IgnoredLayers[layer2] &= ~(1u << layer1);
            }
        }

        static void CheckLayer(int layer, string name)
        {
            if (layer < 0 || layer > 31)
            {
                throw new ArgumentOutOfRangeException(name, "Layer numbers must be between 0 and 31.");
            }
        }

        /// <summary>
        /// Nearest collider along the ray. A ray that starts inside a collider hits it at distance 0.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            float dx;
            float dy;
            Normalize(direction, out dx, out dy);
            RaycastHit2D best = new RaycastHit2D();
            float bestT = float.PositiveInfinity;
            foreach (Entry e in QueryEntries(layerMask))
            {
                foreach (Shape2D s in e.shapes)
                {
                    float nx;
                    float ny;
                    // The surface normal that Geometry2D.Ray writes to nx and ny is not kept, so
                    // the hit gets no normal from this cast. Unity's RaycastHit2D reports the
                    // normal of the surface it hit.
                    float t = Geometry2D.Ray(origin.x, origin.y, dx, dy, distance, s, out nx, out ny);
                    if (t >= 0f && t < bestT)
                    {
                        bestT = t;
                        best.m_Collider = e.collider;
                        best.m_Distance = t;
                        best.m_Point = new Vector2(origin.x + dx * t, origin.y + dy * t);
                    }
                }
            }
            return best;
        }

        /// <summary>
        /// Nearest collider met by a box of that size swept from origin along direction. A box that
        /// starts overlapping a collider hits it at distance 0 (the only hits when direction is zero).
        /// A non-zero angle uses the bounds of the turned box.
        /// </summary>
        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            float dx;
            float dy;
            Normalize(direction, out dx, out dy);
            float hx = Math.Abs(size.x) * 0.5f;
            float hy = Math.Abs(size.y) * 0.5f;
            // This widens the box to the axis-aligned bounds of the turned box. Unity sweeps the
            // turned box itself, so a turned box can report hits here that Unity would miss.
            if (angle != 0f)
            {
                double rad = angle * Math.PI / 180.0;
                float c = (float)Math.Abs(Math.Cos(rad));
                float s = (float)Math.Abs(Math.Sin(rad));
                float ex = c * hx + s * hy;
                float ey = s * hx + c * hy;
                hx = ex;
                hy = ey;
            }
            RaycastHit2D best = new RaycastHit2D();
            float bestT = float.PositiveInfinity;
            foreach (Entry e in QueryEntries(layerMask))
            {
                foreach (Shape2D s in e.shapes)
                {
                    float t = Geometry2D.BoxSweep(origin.x, origin.y, hx, hy, dx, dy, distance, s);
                    if (t >= 0f && t < bestT)
                    {
                        bestT = t;
                        float cx = origin.x + dx * t;
                        float cy = origin.y + dy * t;
                        float nx;
                        float ny;
                        float px;
                        float py;
                        // Only the contact point is taken from this call. The normal it writes to
                        // nx and ny is dropped, so the hit gets no surface normal, unlike Unity's
                        // BoxCast.
                        Geometry2D.Distance(Shape2D.Box(cx, cy, hx, hy), s, out nx, out ny, out px, out py);
                        best.m_Collider = e.collider;
                        best.m_Distance = t;
                        best.m_Point = new Vector2(px, py);
                    }
                }
            }
            return best;
        }

        /// <summary>Every collider touching or inside the circle.</summary>
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            List<Collider2D> found = new List<Collider2D>();
            Shape2D circle = Shape2D.Circle(point.x, point.y, radius);
            foreach (Entry e in QueryEntries(layerMask))
            {
                foreach (Shape2D s in e.shapes)
                {
                    if (Geometry2D.Distance(circle, s) <= Geometry2D.Epsilon)
                    {
                        found.Add(e.collider);
                        break;
                    }
                }
            }
            return found.ToArray();
        }

        static void Normalize(Vector2 v, out float x, out float y)
        {
            float len = (float)Math.Sqrt(v.x * v.x + v.y * v.y);
            if (len < 1e-9f)
            {
                x = 0f;
                y = 0f;
                return;
            }
            x = v.x / len;
            y = v.y / len;
        }

        /// <summary>The colliders a query sees: on a layer in the mask, triggers only if queries hit them.</summary>
        static IEnumerable<Entry> QueryEntries(int layerMask)
        {
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
            {
                // The cheap filters first: most queries look at a few layers only.
                if ((layerMask & (1 << (c.gameObject.layer & 31))) == 0 || (c.isTrigger && !s_QueriesHitTriggers))
                {
                    continue;
                }
                Rigidbody2D body;
                if (!TakesPart(c, out body))
                {
                    continue;
                }
                Entry e = new Entry(c, body);
                if (e.shapes.Count > 0)
                {
                    yield return e;
                }
            }
        }

        static bool TakesPart(Collider2D c, out Rigidbody2D body)
        {
            body = null;
            if (c == null || !c.enabled || !c.gameObject.activeInHierarchy)
            {
                return false;
            }
            body = c.attachedRigidbody;
            if (body != null && !body.simulated)
            {
                return false;
            }
            if (c.usedByComposite && !(c is CompositeCollider2D))
            {
                CompositeCollider2D composite = body != null ? body.GetComponent<CompositeCollider2D>() : c.GetComponent<CompositeCollider2D>();
                if (composite != null && composite.enabled && composite.gameObject.activeInHierarchy)
                {
                    return false;
                }
            }
            return true;
        }

        static bool Ignored(Entry a, Entry b)
        {
            if ((s_IgnoredLayers[a.layer & 31] & (1u << (b.layer & 31))) != 0)
            {
                return true;
            }
            return s_IgnoredPairs.Count > 0 && s_IgnoredPairs.Contains(new ColliderPair(a.collider, b.collider));
        }

        /// <summary>The colliders that take part now, with their world shapes.</summary>
        static List<Entry> Snapshot()
        {
            List<Entry> entries = new List<Entry>();
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
            {
                Rigidbody2D body;
                if (!TakesPart(c, out body))
                {
                    continue;
                }
                Entry e = new Entry(c, body);
                if (e.shapes.Count > 0)
                {
                    entries.Add(e);
                }
            }
            return entries;
        }

        static void ResetWorld()
        {
            s_Gravity = s_DefaultGravity;
            s_QueriesHitTriggers = true;
            s_IgnoredPairs.Clear();
            Array.Clear(s_IgnoredLayers, 0, s_IgnoredLayers.Length);
            s_Contacts.Clear();
            s_ContactIndex.Clear();
        }

        /// <summary>A collider as one step or query sees it.</summary>
        sealed class Entry
        {
            public readonly Collider2D collider;
            public readonly Rigidbody2D body;
            public readonly GameObject gameObject;
            public readonly bool isTrigger;
            public readonly int layer;
            // Body kind as the step starts: any non-static body / a dynamic one.
            public readonly bool moves;
            public readonly bool dynamic;
            public readonly List<Shape2D> shapes = new List<Shape2D>(1);

            public Entry(Collider2D c, Rigidbody2D body)
            {
                collider = c;
                this.body = body;
                moves = body != null && body.bodyType != RigidbodyType2D.Static;
                dynamic = body != null && body.bodyType == RigidbodyType2D.Dynamic;
                gameObject = c.gameObject;
                isTrigger = c.isTrigger;
                layer = gameObject.layer;
                Refresh();
            }

            // Bounds of the shapes.
            public float minX;
            public float minY;
            public float maxX;
            public float maxY;

            public void Refresh()
            {
                shapes.Clear();
                collider.AddShapes(shapes);
                minX = float.PositiveInfinity;
                minY = float.PositiveInfinity;
                maxX = float.NegativeInfinity;
                maxY = float.NegativeInfinity;
                for (int i = 0; i < shapes.Count; i++)
                {
                    Shape2D s = shapes[i];
                    minX = Math.Min(minX, s.MinX);
                    minY = Math.Min(minY, s.MinY);
                    maxX = Math.Max(maxX, s.MaxX);
                    maxY = Math.Max(maxY, s.MaxY);
                }
            }

            public void Offset(float dx, float dy)
            {
                for (int i = 0; i < shapes.Count; i++)
                {
                    shapes[i] = shapes[i].Offset(dx, dy);
                }
                minX += dx;
                maxX += dx;
                minY += dy;
                maxY += dy;
            }
        }

        /// <summary>An unordered pair of colliders compared by reference.</summary>
        readonly struct ColliderPair : IEquatable<ColliderPair>
        {
            public readonly Collider2D a;
            public readonly Collider2D b;

            public ColliderPair(Collider2D a, Collider2D b)
            {
                this.a = a;
                this.b = b;
            }

            public bool Equals(ColliderPair other)
            {
                return (ReferenceEquals(a, other.a) && ReferenceEquals(b, other.b))
                    || (ReferenceEquals(a, other.b) && ReferenceEquals(b, other.a));
            }

            public override bool Equals(object obj)
            {
                return obj is ColliderPair && Equals((ColliderPair)obj);
            }

            public override int GetHashCode()
            {
                return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b);
            }

            public bool HasDestroyed()
            {
                return a == null || b == null;
            }
        }
    }
}
