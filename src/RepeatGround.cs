/*
 * Leapfrogs a ground tile. Once its right edge (x plus half of width) is left of the camera view,
 * it jumps to width beyond the rightmost sibling and re-rolls which of its children are shown.
 */
using UnityEngine;

// Repeats a Background Sprite after left side left screen
public class RepeatGround : MonoBehaviour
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

		if ( CSTransform.GetX(transform) + width * 0.5f < leftCameraSide) {
			doRepeat();
		}

	}
	
	public void OnGlobalLevelReinit() {
		enabled = false;
	}
	
	private void doRepeat() {
		// max starts at 0, so the new x is never below width.
		float max = 0;
		
		for (int i = 0; i < transform.parent.childCount; i++) {
			max = Mathf.Max(max, CSTransform.GetX(transform.parent.GetChild(i)));
		}
		
		CSTransform.SetX(transform, max + width);

		for (int i=0; i < transform.childCount; i++) {
			// Each child is shown for 70 of the 100 possible values.
			transform.GetChild(i).gameObject.SetActive( Random.Range(0, 100) < 70);
		}
	}
}
