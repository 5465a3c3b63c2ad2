// Stand-in for UnityEngine's TrailRenderer (engine not available here): trail settings, nothing drawn.
namespace UnityEngine
{
    // No trail points are recorded; Clear counts the calls (clearCount, not Unity API).
    public class TrailRenderer : Renderer
    {
        // Not Unity API: how many times Clear was called.
        public int clearCount { get; private set; }

        public void Clear()
        {
            clearCount++;
        }
    }
}
