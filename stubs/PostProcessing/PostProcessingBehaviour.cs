// Stand-in for post-processing stack v1's PostProcessingBehaviour camera component (package not available here).
namespace UnityEngine.PostProcessing
{
    /// <summary>Applies its profile to the camera; here it keeps which profile is set. Nothing is drawn.</summary>
    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }
}
