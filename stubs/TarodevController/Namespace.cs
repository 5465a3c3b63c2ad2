// Stand-in for the Tarodev 2D controller package's namespace (package not available here); the game only has its using.
namespace TarodevController
{
    internal static class NamespacePlaceholder
    {
    }
}
