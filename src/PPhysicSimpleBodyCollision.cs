/*
 * Holds the result of PPhysicSimpleBody.scanCollision; some fields are reset on every scan, while
 * the points keep their old values unless written.
 */
using UnityEngine;


/** 
 * Collectiondetection result-container.
 * 
 **/
public class PPhysicSimpleBodyCollision {

	public bool grounded;
	public bool stuck;
	public bool groundedAssist;
	public bool abyssDetected;
	public Collider2D groundCollider;
	public Vector2 groundVector;

	public Vector2 centerPoint;
	public Vector2 groundPoint;
	public Vector2 groundAssistPoint;
	public Vector2 headPoint;

	
};
