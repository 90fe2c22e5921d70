/*
 * Turns a wall of kinematic child rigidbodies into free physics pieces once, when a Valnerel
 * object touches it or a tap ray hits its own collider, optionally blasting the pieces away from
 * the tap point. Only the tap callback reacts; the other touch callbacks do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class BreakWall : MonoBehaviour, ITouchable 
{
	public bool breakeOnCollision = true;
	public bool breakeOnTap = false;
	public bool useExplosion = false;
	public float explosionPower = 100.0f;
	/// <summary>
	/// Set by the first breakWall call so later collisions or taps do nothing.
	/// </summary>
	bool broken = false;
	private void collisionWithValnerelObject( GameObject valnerel )
	{	
		if( breakeOnCollision )
			breakWall();
	}

	private void breakWall()
	{
		if( broken )
			return;
	
		broken = true;

		Rigidbody2D[] bodies = this.GetComponentsInChildren<Rigidbody2D>();
		foreach( Rigidbody2D rb2d in bodies ) {
			rb2d.isKinematic = false;
		}
	}

	public TouchCapture onTouchTap(Vector2 worldInputPosition){
		if( !breakeOnTap || broken )
			return TouchCapture.None;

		// Casts a one-unit ray to the right from the tap point and checks every hit for this
		// object's own collider.
		RaycastHit2D[] hits = Physics2D.RaycastAll(worldInputPosition, new Vector2(1.0f, 0.0f), 1);
		for (int i = 0; i < hits.Length; i ++) {
			if ( (hits [i].collider != null) && ( hits[i].collider.gameObject == gameObject ) ) {

				breakWall();

				if( useExplosion ) {
					Rigidbody2D[] bodies = this.GetComponentsInChildren<Rigidbody2D>();
					foreach( Rigidbody2D rb2d in bodies ) {
						// Impulse points from the tap point toward each piece and is scaled by
						// explosionPower times 10, so a power of 100 gives 1000.
						rb2d.AddForceAtPosition( 
							 ((Vector2)rb2d.gameObject.transform.position - worldInputPosition).normalized*explosionPower*10.0f,
							worldInputPosition,
							ForceMode2D.Impulse	
						);
					}
				}
				return TouchCapture.Capture;
			}
		}
		return TouchCapture.None;
	}
	public int getTouchPriority(){
		return 0;
	}
	public TouchCapture onTouchSwipeStart(Vector2 worldInputPosition){
		return TouchCapture.None;
	}
	public void onTouchSwipeUpdate(Vector2 worldInputPosition){
	}
	public void onTouchSwipeEnd(Vector2 worldInputPosition){
	}
	public void onTouchStart(Vector2 worldInputPosition){
	}
	public void onTouchUpdate(Vector2 worldInputPosition){
	}
	public void onTouchEnd(Vector2 worldInputPosition){
	}
}
