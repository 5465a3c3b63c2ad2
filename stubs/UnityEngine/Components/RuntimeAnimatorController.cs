// Stand-in for UnityEngine's RuntimeAnimatorController (engine not available here): a blank asset.
namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
    }
}
