/*
 * Plays a death hop: the object waits sleepTime, then moves on a vertical arc whose per-frame step
 * starts at +jumpPower and moves toward -GravityMax at rate speed. Once it is back at or below its
 * start height, a 1-unit downward ray against groundMask stops it 8 units below the hit. In the
 * editor, OnDrawGizmosSelected previews the arc by running the same step function on the real
 * transform and restoring it afterward.
 */
using UnityEngine;

public class ValnerelDiePhysic : MonoBehaviour 
{
	public LayerMask groundMask;
	//---------------------------------------------------- 
	[Range(0, 30)]
	public float jumpPower = 10; // power to jump
	[Range(0, 10)]
	public float sleepTime = 1; // time to wait before jumping (for animation) 
	[Range(1, 50)]
	public float speed = 10; // rate at which gravity approaches its maximum
	//----------------------------------------------------
	private float currentGravity = 0;
	private float startX;
	private float startY;
	private float pendingSleepTime = 0;
	private bool restOnGround = false;
	private PPhysics physics;
	private RaycastHit2D[] colResult = new RaycastHit2D[1];
	
	//--------------------------------------
	void Start() 
	{
		startX = CSTransform.GetX(transform);
		startY = CSTransform.GetY(transform);
		// A positive start value makes the first steps go upward.
		currentGravity = jumpPower;
		pendingSleepTime = sleepTime;
		physics = PPhysics.getPPhysics();
	}
	//---------------------------------------
	void Update() 
	{
		float timeDelta = TimeEx.GameDeltaTime;
		Vector2 pos = transform.position;
		
		// pendingSleepTime starts at sleepTime, so the jump begins once it has run out.
		if(pendingSleepTime > 0) {
			pendingSleepTime -= timeDelta;
		}
		else if(!restOnGround) {
			perform(timeDelta, ref pos, ref currentGravity);
			// The ground is tested only at or below the start height, so the rising part cannot be
			// stopped.
			if(pos.y <= startY && !restOnGround) {
				scanForGround(ref pos);
			}
		}
		CSTransform.SetValues(transform, pos.x, pos.y);
	}
	//---------------------------------------
	private void scanForGround(ref Vector2 pos)
	{
		Vector2 direction = new Vector2(0, -1);
		float distance = 1.0f; 
		Color color;
		int hitCount = Physics2D.RaycastNonAlloc(pos, direction, colResult, distance, groundMask);
		if(physics.DebugDraw) {
			color = Color.green;
		    Debug.DrawLine(pos, pos + direction * distance, color);
		}
		if(hitCount > 0 && colResult[0].collider != null) {
			restOnGround = true;
			// The rest height is 8 units below the ray hit.
			pos.y = colResult[0].point.y-8;
		}
	}
	//----------------------------------------
	private void perform(float timeDelta, ref Vector2 pos, ref float gravity)
	{
		if(physics == null) {
			physics = PPhysics.getPPhysics();
		}
		gravity = UtilMath.IncrementTowards(gravity, -physics.GravityMax, speed, timeDelta);
						
		// gravity is a step per frame at the level's 60 frames a second, scaled to the frame's length.
		float vx = 0;
		// Example: jumpPower 10 and a frame time of 1/60 make the first step +10 units.
		float vy = gravity*timeDelta*60.0f;
		pos.x += vx;
		pos.y += vy;
	}
	//---------------------------------------
	public void OnDrawGizmosSelected()
	{
		// Takes up to 500 samples of 10 fixed steps each and draws the sprite bounds at every
		// sample. It stops once y falls below the start after the third sample. The preview
		// ignores sleepTime and ground hits, then restores the saved transform.
		StoredTransform savedTrafo = new StoredTransform(gameObject);
		Color color = Color.red;
		color.a = 0.5f;
		float currentGravity = jumpPower;
		Vector2 pos = transform.position;
		float startY = transform.position.y;
		
		for(int i=0 ; i<500 ; i++) {
			for(int k=0 ; k<10; k++) {
				perform(TimeEx.FixedGameDeltaTime, ref pos, ref currentGravity);
			}
			if(i > 2 && pos.y < startY) {	// break, if falling below start level
				break;
			}
			CSTransform.SetValues(transform, pos.x, pos.y);

			UtilDraw.gizmosDrawSpriteTextureBounds(gameObject, color);
		}
		savedTrafo.restore(gameObject);
	}
}
