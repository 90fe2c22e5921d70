/*
 * Mirrors the right-side repeat. Once the tile's left edge (x minus half of width) is right of the
 * camera view, it jumps to width before the leftmost sibling and re-rolls its children at 70
 * percent each.
 */
using UnityEngine;

public class RepeatGroundLeft : MonoBehaviour
{

	public float width = 500.0f;
	// Use this for initialization
	void Start ()
	{
	}
	
	void FixedUpdate ()
	{
		float cameraHeight = Camera.main.orthographicSize;
		float cameraWidth = Camera.main.aspect * cameraHeight;

		float rightCameraSide = CSTransform.GetX(Camera.main.transform) + cameraWidth;
		float leftCameraSide = CSTransform.GetX(Camera.main.transform) - cameraWidth;

		if ( CSTransform.GetX(transform) - width * 0.5f > rightCameraSide) {
			doRepeat();
		}

	}
	
	public void OnGlobalLevelReinit() {
		enabled = false;
	}
	
	private void doRepeat() {
		// min starts at 0, so the new x is never above minus width.
		float min = 0;
		
		for (int i = 0; i < transform.parent.childCount; i++) {

			min = Mathf.Min(min, CSTransform.GetX(transform.parent.GetChild(i)));
		}
		
		CSTransform.SetX(transform, min - width);
		
		for (int i=0; i < transform.childCount; i++) {
			transform.GetChild(i).gameObject.SetActive( Random.Range(0, 100) < 70);
		}
	}
}
