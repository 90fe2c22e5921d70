// Stand-in for Unity's API: UnityEngine.EventSystems (UIBehaviour, the base of the UI components). Not the engine; lets the game's scripts run.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }
}
