// Stand-in for UnityEngine's ParticleCollisionEvent (engine not available here).
namespace UnityEngine
{
    // One particle hitting a collider, as ParticleSystem.GetCollisionEvents reports it.
    public struct ParticleCollisionEvent
    {
        internal Vector3 m_Intersection;
        internal Vector3 m_Normal;
        internal Vector3 m_Velocity;
        internal Component m_ColliderComponent;

        public Vector3 intersection
        {
            get { return m_Intersection; }
        }
    }
}
