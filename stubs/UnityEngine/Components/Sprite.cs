// Stand-in for UnityEngine's Sprite (engine not available here): a blank asset.
namespace UnityEngine
{
    public class Sprite : Object
    {
    }
}
