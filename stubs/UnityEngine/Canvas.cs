// Stand-in for Unity's API: Canvas (the root of a UI; lays out and draws nothing). Not the engine; lets the game's scripts run.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }

        public static void ForceUpdateCanvases() { }
    }
}
