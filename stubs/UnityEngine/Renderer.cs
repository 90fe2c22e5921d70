// Stand-in for Unity's API: Renderer, SpriteRenderer, MeshRenderer (hold settings; draw nothing). Not the engine; lets the game's scripts run.
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material materialValue;

        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
        internal bool visible;

        // One material per renderer, made on first use, as a renderer in a scene always has one.
        public Material material { get { return sharedMaterial; } set { materialValue = value; } }
        public Material sharedMaterial
        {
            get { if (materialValue == null) materialValue = new Material(); return materialValue; }
            set { materialValue = value; }
        }

        internal virtual Bounds localBounds { get { return new Bounds(); } }

        // World-space box around the local bounds' corners.
        public Bounds bounds
        {
            get
            {
                Bounds local = localBounds;
                Matrix4x4 m = transform.localToWorldMatrix;
                Vector3 min = m.MultiplyPoint(local.min), max = min;
                for (int i = 1; i < 8; i++)
                {
                    Vector3 c = new Vector3((i & 1) == 0 ? local.min.x : local.max.x, (i & 2) == 0 ? local.min.y : local.max.y,
                        (i & 4) == 0 ? local.min.z : local.max.z);
                    Vector3 w = m.MultiplyPoint(c);
                    min = new Vector3(Mathf.Min(min.x, w.x), Mathf.Min(min.y, w.y), Mathf.Min(min.z, w.z));
                    max = new Vector3(Mathf.Max(max.x, w.x), Mathf.Max(max.y, w.y), Mathf.Max(max.z, w.z));
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        internal override Bounds localBounds { get { return sprite != null ? sprite.bounds : new Bounds(); } }
    }

    public class MeshRenderer : Renderer
    {
    }
}
