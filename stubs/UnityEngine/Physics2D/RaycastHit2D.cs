// Stand-in for UnityEngine's RaycastHit2D (engine not available here).
namespace UnityEngine
{
    /// <summary>Result of a 2D cast. A miss has a null collider and tests false.</summary>
    public struct RaycastHit2D
    {
        internal Collider2D m_Collider;
        internal Vector2 m_Point;
        internal float m_Distance;

        public Collider2D collider { get { return m_Collider; } }

        public Vector2 point { get { return m_Point; } }

        public float distance { get { return m_Distance; } }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.m_Collider != null;
        }
    }
}
