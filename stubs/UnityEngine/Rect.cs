// Stand-in for Unity's API: Rect. Not the engine; lets the game's scripts run.
namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Rect, this one has no xMin, xMax, center or Contains, only x, y, width,
    /// height and size.
    /// </summary>
    public struct Rect
    {
        float xMinValue, yMinValue, widthValue, heightValue;

        public Rect(float x, float y, float width, float height) { xMinValue = x; yMinValue = y; widthValue = width; heightValue = height; }

        public float x { get { return xMinValue; } set { xMinValue = value; } }
        public float y { get { return yMinValue; } set { yMinValue = value; } }
        public float width { get { return widthValue; } set { widthValue = value; } }
        public float height { get { return heightValue; } set { heightValue = value; } }
        public Vector2 size { get { return new Vector2(widthValue, heightValue); } set { widthValue = value.x; heightValue = value.y; } }

        public override string ToString() { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height); }
    }
}
