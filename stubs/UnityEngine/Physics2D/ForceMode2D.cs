// Stand-in for UnityEngine's ForceMode2D (engine not available here).
namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }
}
