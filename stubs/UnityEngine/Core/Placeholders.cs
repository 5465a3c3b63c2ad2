// Stand-in for the UnityEngine.VR and UnityEngine.Audio namespaces (engine not available here): the game only has their usings.
namespace UnityEngine.VR
{
    internal static class VRNamespacePlaceholder
    {
    }
}

namespace UnityEngine.Audio
{
    internal static class AudioNamespacePlaceholder
    {
    }
}
