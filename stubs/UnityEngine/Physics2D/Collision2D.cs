// Stand-in for UnityEngine's Collision2D (engine not available here).
namespace UnityEngine
{
    /// <summary>What OnCollisionEnter2D/Stay2D/Exit2D receive: the incoming collider.</summary>
    public class Collision2D
    {
        internal Collider2D m_Collider;

        /// <summary>The incoming collider.</summary>
        public Collider2D collider { get { return m_Collider; } }

        /// <summary>The incoming object: the incoming collider's GameObject.</summary>
        public GameObject gameObject { get { return m_Collider != null ? m_Collider.gameObject : null; } }
    }
}
