// Stand-in for Unity's API: Sprite (a rectangle of a texture with a pivot and a pixels-per-unit scale). Not the engine; lets the game's scripts run.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        Rect rectValue;
        Vector2 pivotValue;
        float unitPixels = 100f;

        Sprite() { }

        // pivot is given as a 0..1 fraction of the rect, as in Unity.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { rectValue = rect, pivotValue = new Vector2(pivot.x * rect.width, pivot.y * rect.height), unitPixels = pixelsPerUnit };
        }

        public Rect rect { get { return rectValue; } }
        public Rect textureRect { get { return rectValue; } }
        public float pixelsPerUnit { get { return unitPixels; } }
        public bool packed { get { return false; } }
        public Vector2 pivot { get { return pivotValue; } }

        // In local units, measured from the pivot.
        public Bounds bounds
        {
            get
            {
                var size = new Vector3(rectValue.width / unitPixels, rectValue.height / unitPixels, 0f);
                var center = new Vector3((rectValue.width * 0.5f - pivotValue.x) / unitPixels, (rectValue.height * 0.5f - pivotValue.y) / unitPixels, 0f);
                return new Bounds(center, size);
            }
        }
    }
}
