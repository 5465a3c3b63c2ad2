// Stand-in for UnityEngine's Canvas (engine not available here; blank placeholder, no layout or drawing).
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }
}
