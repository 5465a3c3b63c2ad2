// Stand-in for UnityEngine's Collision2D (engine not available here).
namespace UnityEngine
{
    /// <summary>
    /// What OnCollisionEnter2D/Stay2D/Exit2D receive: the incoming collider and its body, this side's
    /// collider, the contact points and the relative velocity.
    /// </summary>
    public class Collision2D
    {
        internal Collider2D m_Collider;
        internal Collider2D m_OtherCollider;
        internal Rigidbody2D m_Rigidbody;
        internal Rigidbody2D m_OtherRigidbody;
        internal ContactPoint2D[] m_Contacts = new ContactPoint2D[0];
        internal Vector2 m_RelativeVelocity;

        /// <summary>The incoming collider.</summary>
        public Collider2D collider { get { return m_Collider; } }

        /// <summary>This side's collider.</summary>
        public Collider2D otherCollider { get { return m_OtherCollider; } }

        /// <summary>The incoming collider's body (null for a static collider).</summary>
        public Rigidbody2D rigidbody { get { return m_Rigidbody; } }

        /// <summary>The incoming object: the incoming collider's GameObject.</summary>
        public GameObject gameObject { get { return m_Collider != null ? m_Collider.gameObject : null; } }

        /// <summary>The incoming body's Transform, or the incoming collider's when it has no body.</summary>
        public Transform transform
        {
            get
            {
                if (m_Rigidbody != null)
                {
                    return m_Rigidbody.transform;
                }
                return m_Collider != null ? m_Collider.transform : null;
            }
        }

        public ContactPoint2D[] contacts { get { return m_Contacts; } }

        /// <summary>Incoming body's velocity minus this side's, as they were when they met.</summary>
        public Vector2 relativeVelocity { get { return m_RelativeVelocity; } }
    }
}
