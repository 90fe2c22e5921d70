/*
 * Scrolls this layer sideways by scrollFactor times the main camera's x movement each frame. With
 * 0.2, a 10-unit camera move shifts the layer 2 units.
 */
using UnityEngine;

public class LayerMover : MonoBehaviour
{
  float lastCameraX;
  public float scrollFactor=0.2f;
  public void Start()
  {
    lastCameraX = CSTransform.GetX(Camera.main.transform);
  }
  
  public void LateUpdate()
  {
    float cameraDeltaX = CSTransform.GetX(Camera.main.transform) - lastCameraX;
    CSTransform.TranslateX(transform, cameraDeltaX * scrollFactor);
    lastCameraX = CSTransform.GetX(Camera.main.transform);
  }
}
