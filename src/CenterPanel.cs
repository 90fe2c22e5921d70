/*
 * On Awake, moves this object to the origin, through anchoredPosition for UI rect transforms, and
 * optionally deactivates it.
 */
using UnityEngine;

public class CenterPanel : MonoBehaviour {
	public bool disableOnStart;
	
	void Awake () {
		RectTransform rectTransform = transform as RectTransform;
		if(rectTransform != null) {
			rectTransform.anchoredPosition =  new Vector2(0, 0);
		} else {
			CSTransform.SetValues(transform, 0.0f, 0.0f);
		}
		if(disableOnStart){
			this.gameObject.SetActive(false);	
		}
	}
}
