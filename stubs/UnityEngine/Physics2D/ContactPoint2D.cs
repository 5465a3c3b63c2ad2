// Stand-in for UnityEngine's ContactPoint2D (engine not available here).
namespace UnityEngine
{
    /// <summary>One point where two colliders touch, as seen from <see cref="otherCollider"/>'s side.</summary>
    public struct ContactPoint2D
    {
        internal Vector2 m_Point;
        internal Vector2 m_Normal;
        internal float m_Separation;
        internal Collider2D m_Collider;
        internal Collider2D m_OtherCollider;

        public Vector2 point { get { return m_Point; } }

        /// <summary>Surface normal of the incoming collider, pointing towards this side's collider.</summary>
        public Vector2 normal { get { return m_Normal; } }

        public float separation { get { return m_Separation; } }

        /// <summary>The incoming collider.</summary>
        public Collider2D collider { get { return m_Collider; } }

        /// <summary>This side's collider.</summary>
        public Collider2D otherCollider { get { return m_OtherCollider; } }
    }
}
