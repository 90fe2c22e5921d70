// Stand-in for Unity's API: ScriptableObject, the base of data assets. Not the engine; lets the game's scripts run.
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
    }
}
