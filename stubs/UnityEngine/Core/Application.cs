// Stand-in for UnityEngine's Application (engine not available here).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        const string DefaultCompanyName = "DefaultCompany";
        const string DefaultProductName = "Game";

        /// <summary>
        /// companyName is a fixed value here, unlike Unity, which returns the company name from
        /// Player Settings; productName below is fixed in the same way.
        /// </summary>
        public static string companyName
        {
            get { return DefaultCompanyName; }
        }

        public static string productName
        {
            get { return DefaultProductName; }
        }

        /// <summary>GAME_DATA_PATH if set, else ~/.config/unity3d/company/product as Unity on Linux; no trailing separator; created if missing.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                    path = Path.Combine(home, ".config", "unity3d", companyName, productName);
                }
                path = path.TrimEnd('/', '\\');
                if (path.Length == 0)
                {
                    path = "/";
                }
                try
                {
                    Directory.CreateDirectory(path);
                }
                catch (Exception)
                {
                }
                return path;
            }
        }

        /// <summary>
        /// Always false here; Unity gives true when running inside the Editor.
        /// </summary>
        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool isMobilePlatform
        {
            get { return false; }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static void Quit()
        {
            Engine.QuitRequested = true;
        }

        /// <summary>
        /// Only prints the URL here; Unity opens it.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.Out.WriteLine("OpenURL: " + url);
        }

        [Obsolete("Use SceneManager.LoadScene")]
        public static void LoadLevel(int index)
        {
            SceneManagement.SceneManager.LoadScene(index);
        }
    }
}
