/*
 * Builds a quad mesh that covers the main orthographic camera's view and is textured with the
 * renderer's main texture, and rebuilds it when the camera's half extents change. Start disables
 * the component when there is no texture to size from. FixedUpdate compares the camera's half
 * width and height with the values stored by forcedUpdate. forcedUpdate rewrites the vertices,
 * triangles and UVs on the MeshFilter's mesh.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class CameraQuad : MonoBehaviour
{
  float lastHalfWidth;
  float lastHalfHeight;
  public bool keepRatio         = true;
  Vector2[] UV_MaterialDisplay  = new Vector2[] { new Vector2(0,0), new Vector2(1,0), new Vector2(0,1), new Vector2(1,1) };
  int[] Triangles               = new int[6];
  void Start()
  {
    if (GetComponent<Renderer>()             == null
     || GetComponent<Renderer>().material == null
     || GetComponent<Renderer>().material.mainTexture == null)
    {
      enabled = false;
      return;
    }
  }
  void FixedUpdate()
  {
    Camera cam = Camera.main;
    float halfHeight = cam.orthographicSize;
    float halfWidth = cam.aspect * halfHeight;
    // The stored halves start at zero, so the first FixedUpdate rebuilds unless orthographicSize
    // is zero. forcedUpdate then stores the new halves, so later steps skip the rebuild until the
    // camera changes.
    if (lastHalfWidth != halfWidth
     || lastHalfHeight != halfHeight)
    {
      forcedUpdate(halfWidth * 2, halfHeight * 2);
      Debug.Log("Recreate Background Meshs");
    }
  }

  public void forcedUpdate(float camW, float camH)
  {
    float halfHeight    = camH * 0.5f;
    float halfWidth    = camW * 0.5f;
    lastHalfWidth    = halfWidth;
    lastHalfHeight    = halfHeight;
    float width = halfWidth * 2.0f;
    float height = halfHeight * 2.0f;

    float textureWidth   = GetComponent<Renderer>().material.mainTexture.width;
    float textureHeight   = GetComponent<Renderer>().material.mainTexture.height;
    // Keeps the height and derives the width from the texture's aspect. For example, a view 10
    // units high with a 1024x512 texture gives a width of 20.
    if (keepRatio)
    {
      width = height * (textureWidth / textureHeight);
    }

    // The first corner sits at the object's origin, so the quad extends right and up from it
    // rather than being centered. Each vertex lines up with the UV corner at the same index.
    Vector3[] vertices = new Vector3[]
    {
      new Vector3(0, 0, 0), new Vector3(width, 0, 0),
      new Vector3(0, height, 0), new Vector3(width, height, 0)
    };

    Triangles[0] = 0;
    Triangles[1] = 3;
    Triangles[2] = 1;

    Triangles[3] = 0;
    Triangles[4] = 2;
    Triangles[5] = 3;

    if (transform.GetComponent<MeshFilter>().mesh == null)
    {
      transform.GetComponent<MeshFilter>().mesh = new Mesh();
    }

    Mesh mesh                 = transform.GetComponent<MeshFilter>().mesh;
    mesh.name                 = "MyOwnObject";
    mesh.vertices             = vertices;
    mesh.triangles            = Triangles;
    mesh.uv                   = UV_MaterialDisplay;
    mesh.RecalculateNormals();
  }
}
