using UnityEngine;
namespace AnimRecorder.Elements
{
    /// <summary> Gives ObserveColor the colour of a sprite to read and set. </summary>
    public class SpriteColorObserer
    {
        readonly SpriteRenderer renderer;
        public SpriteColorObserer( SpriteRenderer renderer )
        {
            this.renderer = renderer;
        }
        public Color color
        {
            get { return renderer.color; }
            set { renderer.color = value; }
        }
    }
}
