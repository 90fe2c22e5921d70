// Stand-in for Unity's API: Mesh and MeshFilter (hold geometry; draw nothing). Not the engine; lets the game's scripts run.
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];

        public void Clear()
        {
            vertices = new Vector3[0];
            triangles = new int[0];
            uv = new Vector2[0];
        }

        public void MarkDynamic() { }
        public void RecalculateNormals() { }
    }

    public sealed class MeshFilter : Component
    {
        Mesh meshValue;

        // Unity makes a new mesh when none is assigned.
        public Mesh mesh { get { if (meshValue == null) meshValue = new Mesh(); return meshValue; } set { meshValue = value; } }
    }
}
