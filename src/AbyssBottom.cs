/*
 * Keeps a shade object pinned to the bottom edge of the main camera view, widened to 64 units,
 * unless the disable-color-shade performance option removes it at start.
 */
using UnityEngine;

public class AbyssBottom : MonoBehaviour
{
	public void Start()
	{
		GlobalGameOptions gameOptions = GlobalGameOptions.getGlobalGameOptions ();
		if (gameOptions.PerformanceOptionDisableColorShade) {
			GameObject.Destroy(gameObject);
		}else{
			this.transform.localScale = new Vector2 (64, transform.localScale.y);
		}
	}
    public void LateUpdate()
    {
        this.transform.position = new Vector3(((Camera.main.transform as Transform).position.x), (Camera.main.transform as Transform).position.y-Camera.main.orthographicSize,  transform.position.z);
    }
}
