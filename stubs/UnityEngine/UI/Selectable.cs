// Stand-in for Unity's API: UnityEngine.UI controls (Selectable, Button, Toggle, Slider). Not the engine; lets the game's scripts run.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        bool on;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        // Setting a new value raises onValueChanged, as a click on the toggle does.
        public bool isOn { get { return on; } set { if (on == value) return; on = value; onValueChanged.Invoke(value); } }
    }

    public class Slider : Selectable
    {
        float valueField;

        // Kept within the default range 0..1.
        public virtual float value { get { return valueField; } set { valueField = Mathf.Clamp01(value); } }
    }
}
