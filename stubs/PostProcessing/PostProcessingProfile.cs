// Stand-in for post-processing stack v1's PostProcessingProfile asset (package not available here).
namespace UnityEngine.PostProcessing
{
    /// <summary>A post-processing settings asset; a blank placeholder here.</summary>
    public class PostProcessingProfile : ScriptableObject
    {
    }
}
