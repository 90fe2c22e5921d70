// Stand-in for Unity's API: Application. Not the engine; lets the game's scripts run.
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public static class Application
    {
        /// <summary>
        /// Settable and fixed at LinuxPlayer, unlike Unity's read-only platform.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static string dataPath { get { return System.IO.Path.Combine(Host.DataPath, "Assets"); } }
        public static string persistentDataPath { get { return Host.DataPath; } }
        public static int targetFrameRate { get; set; } = -1;
        public static bool isShowingSplashScreen { get { return false; } }
        public static string loadedLevelName { get { return SceneManager.GetActiveScene().name; } }
        public static void LoadLevel(string name) { SceneManager.LoadScene(name); }

        /// <summary>
        /// Only records and logs the URL; Unity opens it.
        /// </summary>
        public static void OpenURL(string url)
        {
            Host.OpenedUrls.Add(url);
            Debug.Log("OpenURL: " + url);
        }

        public static void Quit()
        {
            Host.QuitRequested = true;
            Debug.Log("Application.Quit");
        }
    }
}
