// Stand-in for Unity's API: TextAsset. Not the engine; lets the game's scripts run.
namespace UnityEngine
{
    public class TextAsset : Object
    {
    }
}
