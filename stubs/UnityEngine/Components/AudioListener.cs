// Stand-in for UnityEngine's AudioListener (engine not available here): nothing is heard; global volume and pause kept.
namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
        static AudioListener()
        {
            Engine.WorldReset += () =>
            {
                volume = 1f;
                pause = false;
            };
        }

        public static float volume { get; set; } = 1f;

        public static bool pause { get; set; }
    }
}
