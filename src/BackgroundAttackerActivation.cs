/*
 * On touch, turns off its own BoxCollider2D and calls onActivation on the parent's
 * BackgroundAttacker. Nothing happens if the parent has no BackgroundAttacker.
 */
using UnityEngine;

public class BackgroundAttackerActivation : MonoBehaviour {

	void collisionWithValnerelObject (GameObject valnerel) {
		
		BackgroundAttacker attacker = transform.parent.GetComponent<BackgroundAttacker>();
		if(attacker != null) {
			GetComponent<BoxCollider2D>().enabled = false;
			attacker.onActivation();
		}
	}
}
