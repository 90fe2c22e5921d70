/*
 * Removes this trigger area on first Valnerel contact and forwards the contact to a DropPlatform
 * found under the same parent.
 */
using UnityEngine;

public class DropPlatformTriggerArea : MonoBehaviour
{
	public void collisionWithValnerelObject( GameObject valnerel ){
		GameObject.DestroyObject (gameObject);

		DropPlatform platform = transform.parent.transform.GetComponentInChildren<DropPlatform> ();
		if (platform != null) {
			platform.collisionWithValnerelObject(valnerel);
		}
	}
}
