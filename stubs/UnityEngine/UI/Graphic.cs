// Stand-in for Unity's API: UnityEngine.UI graphics (Graphic, MaskableGraphic, Image, RawImage, Text; hold what they show, draw nothing). Not the engine; lets the game's scripts run.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        Color colorValue = Color.white;

        public virtual Color color { get { return colorValue; } set { colorValue = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        Sprite overrideValue;
        float fill = 1f;

        public Sprite sprite { get; set; }
        public Sprite overrideSprite { get { return overrideValue != null ? overrideValue : sprite; } set { overrideValue = value; } }
        public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Text : MaskableGraphic
    {
        string textValue = "";

        public virtual string text { get { return textValue; } set { textValue = value; } }
        public int fontSize { get; set; } = 14;
    }
}
