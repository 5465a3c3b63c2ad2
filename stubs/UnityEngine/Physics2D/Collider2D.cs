// Stand-in for UnityEngine's Collider2D (engine not available here).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Base of the 2D colliders. Its shape is taken in world space from the Transform (position,
    /// offset scaled by lossyScale; rotation only widens the box to the bounds of the turned shape).
    /// </summary>
    public class Collider2D : Behaviour
    {
        private bool m_IsTrigger;
        private Vector2 m_Offset;
        private bool m_UsedByComposite;

        public bool isTrigger
        {
            get { return m_IsTrigger; }
            set { m_IsTrigger = value; }
        }

        public Vector2 offset
        {
            get { return m_Offset; }
            set { m_Offset = value; }
        }

        /// <summary>When true and the body has a CompositeCollider2D, this shape is part of the composite.</summary>
        public bool usedByComposite
        {
            get { return m_UsedByComposite; }
            set { m_UsedByComposite = value; }
        }

        /// <summary>The Rigidbody2D on this object or the nearest parent that has one.</summary>
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                Transform t = transform;
                while (t != null)
                {
                    Rigidbody2D body = t.GetComponent<Rigidbody2D>();
                    if (body != null)
                    {
                        return body;
                    }
                    t = t.parent;
                }
                return null;
            }
        }

        /// <summary>World-space box around the collider's shape (z from the Transform, no depth).</summary>
        public Bounds bounds
        {
            get
            {
                List<Shape2D> shapes = new List<Shape2D>();
                AddShapes(shapes);
                float z = transform.position.z;
                if (shapes.Count == 0)
                {
                    Vector3 p = transform.position;
                    return new Bounds(new Vector3(p.x, p.y, z), Vector3.zero);
                }
                float minX = float.PositiveInfinity;
                float minY = float.PositiveInfinity;
                float maxX = float.NegativeInfinity;
                float maxY = float.NegativeInfinity;
                foreach (Shape2D s in shapes)
                {
                    minX = System.Math.Min(minX, s.MinX);
                    minY = System.Math.Min(minY, s.MinY);
                    maxX = System.Math.Max(maxX, s.MaxX);
                    maxY = System.Math.Max(maxY, s.MaxY);
                }
                return new Bounds(new Vector3((minX + maxX) * 0.5f, (minY + maxY) * 0.5f, z), new Vector3(maxX - minX, maxY - minY, 0f));
            }
        }

        /// <summary>Adds this collider's world-space pieces. Not Unity API.</summary>
        internal virtual void AddShapes(List<Shape2D> shapes)
        {
        }

        /// <summary>
        /// The offset point in world space and the world half extents of a local box of half size
        /// (hx, hy): scaled by lossyScale, then widened to the axis-aligned bounds of the turned box.
        /// </summary>
        internal void WorldBox(float hx, float hy, out float cx, out float cy, out float ex, out float ey)
        {
            Transform t = transform;
            Vector3 p = t.position;
            Vector3 scale = t.lossyScale;
            Quaternion q = t.rotation;
            float ox = m_Offset.x * scale.x;
            float oy = m_Offset.y * scale.y;
            float sx = System.Math.Abs(hx * scale.x);
            float sy = System.Math.Abs(hy * scale.y);
            if (System.Math.Abs(q.x) < 1e-6f && System.Math.Abs(q.y) < 1e-6f && System.Math.Abs(q.z) < 1e-6f)
            {
                cx = p.x + ox;
                cy = p.y + oy;
                ex = sx;
                ey = sy;
                return;
            }
            Vector3 right = q * new Vector3(1f, 0f, 0f);
            Vector3 up = q * new Vector3(0f, 1f, 0f);
            cx = p.x + right.x * ox + up.x * oy;
            cy = p.y + right.y * ox + up.y * oy;
            ex = System.Math.Abs(right.x) * sx + System.Math.Abs(up.x) * sy;
            ey = System.Math.Abs(right.y) * sx + System.Math.Abs(up.y) * sy;
        }

        internal float WorldRadius(float radius)
        {
            Vector3 scale = transform.lossyScale;
            return System.Math.Abs(radius) * System.Math.Max(System.Math.Abs(scale.x), System.Math.Abs(scale.y));
        }
    }
}
