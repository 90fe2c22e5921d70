/*
 * Turns this object's Rigidbody2D, if any, non-kinematic when OnInit is called.
 */
using UnityEngine;

public class InitPhysics : MonoBehaviour
{

	public void OnInit() {
		Rigidbody2D rigid = GetComponent<Rigidbody2D>();
		if (rigid) {
			rigid.isKinematic = false;
		}
	}
}
