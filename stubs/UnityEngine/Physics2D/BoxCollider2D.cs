// Stand-in for UnityEngine's BoxCollider2D (engine not available here).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A box of <see cref="size"/> around the offset point.</summary>
    public class BoxCollider2D : Collider2D
    {
        private Vector2 m_Size = new Vector2(1f, 1f);

        public Vector2 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        internal override void AddShapes(List<Shape2D> shapes)
        {
            float cx;
            float cy;
            float ex;
            float ey;
            WorldBox(m_Size.x * 0.5f, m_Size.y * 0.5f, out cx, out cy, out ex, out ey);
            shapes.Add(Shape2D.Box(cx, cy, ex, ey));
        }
    }
}
