// Stand-in for UnityEngine's Gizmos (engine not available here): nothing is drawn.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }
}
