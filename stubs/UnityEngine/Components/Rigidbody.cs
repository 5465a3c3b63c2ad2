// Stand-in for UnityEngine's Rigidbody (3D) (engine not available here): spin under torque only.
namespace UnityEngine
{
    // Only spin is simulated (no 3D physics here): a torque changes angularVelocity at once by one
    // fixed step's worth, as the physics step would, and the speed is capped at maxAngularVelocity.
    // Inertia is taken as mass times one on every axis. Each fixed step turns the transform by the
    // angular velocity and slows it by its angular drag.
    public class Rigidbody : Component
    {
        private Vector3 m_AngularVelocity;
        private float m_MaxAngularVelocity = 7f;
        private float m_Mass = 1f;
        private bool m_IsKinematic;
        private float m_AngularDrag = 0.05f;

        public Vector3 angularVelocity
        {
            get { return m_AngularVelocity; }
            set { m_AngularVelocity = Vector3.ClampMagnitude(value, m_MaxAngularVelocity); }
        }

        public float maxAngularVelocity
        {
            get { return m_MaxAngularVelocity; }
            set { m_MaxAngularVelocity = value < 0f ? 0f : value; }
        }

        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            if (m_IsKinematic)
            {
                return;
            }
            Vector3 change;
            switch (mode)
            {
                case ForceMode.Acceleration:
                    change = torque * Time.fixedDeltaTime;
                    break;
                case ForceMode.Impulse:
                    change = torque / m_Mass;
                    break;
                case ForceMode.VelocityChange:
                    change = torque;
                    break;
                default:
                    change = torque * Time.fixedDeltaTime / m_Mass;
                    break;
            }
            angularVelocity = m_AngularVelocity + change;
        }

        public void AddRelativeTorque(Vector3 torque, ForceMode mode)
        {
            Quaternion rotation = transform != null ? transform.rotation : Quaternion.identity;
            AddTorque(rotation * torque, mode);
        }

        private void FixedUpdate()
        {
            if (m_IsKinematic || transform == null)
            {
                return;
            }
            float dt = Time.fixedDeltaTime;
            float speed = m_AngularVelocity.magnitude;
            if (speed > 0f)
            {
                Quaternion turn = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, m_AngularVelocity / speed);
                transform.rotation = turn * transform.rotation;
            }
            m_AngularVelocity *= Mathf.Max(0f, 1f - dt * m_AngularDrag);
        }
    }

    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }
}
