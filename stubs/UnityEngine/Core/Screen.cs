// Stand-in for UnityEngine's Screen, Resolution, QualitySettings and Cursor (engine not available here): a fixed stand-in display.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString()
        {
            return width + " x " + height + " @ " + refreshRate + "Hz";
        }
    }

    public static class Screen
    {
        static int s_Width = 1920;
        /// <summary>
        /// Unity's Screen exposes height; this stub keeps the value but has no height property.
        /// </summary>
        static int s_Height = 1080;
        static bool s_FullScreen = true;

        internal static void ResetState()
        {
            s_Width = 1920;
            s_Height = 1080;
            s_FullScreen = true;
        }

        static Resolution Mode(int w, int h)
        {
            Resolution r = new Resolution();
            r.width = w;
            r.height = h;
            r.refreshRate = 60;
            return r;
        }

        /// <summary>The stand-in display's modes, smallest first as in Unity.</summary>
        public static Resolution[] resolutions
        {
            get
            {
                return new Resolution[]
                {
                    Mode(1024, 768),
                    Mode(1280, 720),
                    Mode(1366, 768),
                    Mode(1600, 900),
                    Mode(1920, 1080)
                };
            }
        }

        public static Resolution currentResolution
        {
            get { return Mode(1920, 1080); }
        }

        public static int width
        {
            get { return s_Width; }
        }

        public static bool fullScreen
        {
            get { return s_FullScreen; }
            set { s_FullScreen = value; }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // Takes effect at once here, whereas Unity applies a resolution change when the
            // current frame ends.
            s_Width = width;
            s_Height = height;
            s_FullScreen = fullscreen;
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public enum CursorLockMode
    {
        /// <summary>
        /// Unity also defines Locked and Confined.
        /// </summary>
        None = 0
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }
}
