// Stand-in for Unity's API: Resources.Load returns what the host registered under that path, else null. Not the engine.
namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path) { return Host.resources.TryGetValue(path, out Object asset) ? asset : null; }
    }
}
