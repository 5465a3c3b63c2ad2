// Stand-in for post-processing stack v1's GraphicsUtils helpers (package not available here).
namespace UnityEngine.PostProcessing
{
    public static class GraphicsUtils
    {
        /// <summary>Destroys an object the package made (a material), if it still exists.</summary>
        public static void Destroy(Object obj)
        {
            if (obj != null)
            {
                Object.Destroy(obj);
            }
        }
    }
}
