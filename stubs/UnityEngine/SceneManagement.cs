// Stand-in for Unity's API: UnityEngine.SceneManagement. Scenes are not files here: the host registers a builder per name.
// Not the engine; lets the game's scripts run.
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        readonly int handle;
        readonly string sceneName;

        internal Scene(int handle, string name) { this.handle = handle; sceneName = name; }

        public string name { get { return sceneName; } }
        public GameObject[] GetRootGameObjects() { return Host.RootsOf(this).ToArray(); }

        public static bool operator ==(Scene a, Scene b) { return a.handle == b.handle; }
        public static bool operator !=(Scene a, Scene b) { return a.handle != b.handle; }
        public override bool Equals(object other) { return other is Scene s && s.handle == handle; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return Host.activeScene; }
        public static void LoadScene(string sceneName) { Host.RequestScene(sceneName); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Host.RequestScene(sceneName); }
    }
}

namespace UnityEngine.Rendering
{
    // MenuControl only names the namespace; an empty namespace is not visible from another assembly, so it holds one Unity type.
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}
