/*
 * Each physics step, copies the source renderer's sprite onto this object's own SpriteRenderer, as
 * long as source is assigned.
 */
using UnityEngine;

public class CopySprite : MonoBehaviour {

	public SpriteRenderer source;

	void FixedUpdate () {
		if (source) {
			GetComponent<SpriteRenderer> ().sprite = source.sprite;
		}
	}
}
