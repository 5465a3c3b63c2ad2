// Stand-in for UnityEngine's RigidbodyType2D (engine not available here).
namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2
    }
}
