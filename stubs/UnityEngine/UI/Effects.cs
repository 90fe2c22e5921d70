// Stand-in for Unity's API: UnityEngine.UI mesh effects (BaseMeshEffect, Shadow, Outline; alter no mesh here). Not the engine; lets the game's scripts run.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class BaseMeshEffect : UIBehaviour
    {
    }

    public class Shadow : BaseMeshEffect
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
    }

    public class Outline : Shadow
    {
    }
}
