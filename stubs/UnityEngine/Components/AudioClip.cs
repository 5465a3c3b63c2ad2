// Stand-in for UnityEngine's AudioClip (engine not available here): a blank asset with a name and a length.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public const float DefaultLength = 60f;

        private float m_Length = DefaultLength;

        public AudioClip()
        {
        }

        // Not Unity API (the engine makes clips from files): a blank clip of that length in seconds.
        public AudioClip(string name, float length)
        {
            this.name = name;
            m_Length = length > 0f ? length : 0f;
        }

        public float length
        {
            get { return m_Length; }
        }
    }
}
