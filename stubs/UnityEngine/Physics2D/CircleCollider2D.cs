// Stand-in for UnityEngine's CircleCollider2D (engine not available here).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A circle of <see cref="radius"/> around the offset point (scaled by the larger of lossyScale x/y).</summary>
    public class CircleCollider2D : Collider2D
    {
        private float m_Radius = 0.5f;

        public float radius
        {
            get { return m_Radius; }
            set { m_Radius = value; }
        }

        internal override void AddShapes(List<Shape2D> shapes)
        {
            float cx;
            float cy;
            float ex;
            float ey;
            WorldBox(0f, 0f, out cx, out cy, out ex, out ey);
            shapes.Add(Shape2D.Circle(cx, cy, WorldRadius(m_Radius)));
        }
    }
}
