// Stand-in for UnityEngine's Font (engine not available here): a blank asset.
namespace UnityEngine
{
    public class Font : Object
    {
        public Font()
        {
        }

        public Font(string name)
        {
            this.name = name;
        }
    }
}
