using UnityEngine;

public class BackgroundAttackerActivation : MonoBehaviour {

	void collisionWithValnerelObject (GameObject valnerel) {
		
		// Expects to be a child of the BackgroundAttacker; its collider is turned off so
		// activation happens once.
		BackgroundAttacker a = transform.parent.GetComponent<BackgroundAttacker>();
		if(a != null) {
			GetComponent<BoxCollider2D>().enabled = false;
			a.onActivation();
		}
	}
}
