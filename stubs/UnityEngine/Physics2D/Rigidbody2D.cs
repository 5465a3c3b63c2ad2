// Stand-in for UnityEngine's Rigidbody2D (engine not available here).
namespace UnityEngine
{
    /// <summary>
    /// A 2D body. Physics2D moves its Transform each fixed step: dynamic bodies by gravity, forces
    /// and velocity, stopping on solid colliders; kinematic bodies by velocity only; static ones not.
    /// </summary>
    public class Rigidbody2D : Component
    {
        private RigidbodyType2D m_BodyType = RigidbodyType2D.Dynamic;
        private bool m_Simulated = true;
        private Vector2 m_Velocity;
        private float m_AngularVelocity;
        private float m_GravityScale = 1f;
        private float m_Mass = 1f;
        private float m_Drag;
        private bool m_FreezeRotation;

        // Force added with ForceMode2D.Force since the last step, applied over the next one.
        internal Vector2 m_PendingForce;

        public RigidbodyType2D bodyType
        {
            get { return m_BodyType; }
            set
            {
                m_BodyType = value;
                if (value == RigidbodyType2D.Static)
                {
                    m_Velocity = Vector2.zero;
                    m_AngularVelocity = 0f;
                }
            }
        }

        public bool isKinematic
        {
            get { return m_BodyType == RigidbodyType2D.Kinematic; }
            set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        }

        /// <summary>When false the body does not move and its colliders take no part in physics.</summary>
        public bool simulated
        {
            get { return m_Simulated; }
            set { m_Simulated = value; }
        }

        public Vector2 velocity
        {
            get { return m_Velocity; }
            set
            {
                if (m_BodyType != RigidbodyType2D.Static)
                {
                    m_Velocity = value;
                }
            }
        }

        /// <summary>Degrees per second about the world Z axis.</summary>
        public float angularVelocity
        {
            get { return m_AngularVelocity; }
            set
            {
                if (m_BodyType != RigidbodyType2D.Static)
                {
                    m_AngularVelocity = value;
                }
            }
        }

        public float gravityScale
        {
            get { return m_GravityScale; }
            set { m_GravityScale = value; }
        }

        public float mass
        {
            get { return m_Mass; }
            set { m_Mass = value > 0.0001f ? value : 0.0001f; }
        }

        public float drag
        {
            get { return m_Drag; }
            set { m_Drag = value > 0f ? value : 0f; }
        }

        public bool freezeRotation
        {
            get { return m_FreezeRotation; }
            set { m_FreezeRotation = value; }
        }

        public void AddForce(Vector2 force)
        {
            AddForce(force, ForceMode2D.Force);
        }

        /// <summary>
        /// Force: applied over the next step (velocity += force / mass * dt). Impulse: changes the
        /// velocity at once by impulse / mass. Only dynamic bodies respond.
        /// </summary>
        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (m_BodyType != RigidbodyType2D.Dynamic)
            {
                return;
            }
            if (mode == ForceMode2D.Impulse)
            {
                m_Velocity = new Vector2(m_Velocity.x + force.x / m_Mass, m_Velocity.y + force.y / m_Mass);
            }
            else
            {
                m_PendingForce = new Vector2(m_PendingForce.x + force.x, m_PendingForce.y + force.y);
            }
        }
    }
}
