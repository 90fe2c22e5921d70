/*
 * Makes a spawned object fall under growing gravity until a 1-unit downward ray hits groundMask,
 * then rests it 8 units below the hit point. On the first FixedUpdate it runs 100 steps at once,
 * so it lands almost immediately. Once its y drops below -50, it becomes a ghost sprite kept 20
 * units above the camera's bottom edge and stops falling.
 */
using UnityEngine;

public class ValnerelCorps : MonoBehaviour 
{
	public LayerMask groundMask;
	public Sprite ghost;
	
	//----------------------------------------------------
	private float currentGravity = 0;
	private float startX;
	private float startY;
	private float pendingSleepTime = 0;
	private bool restOnGround = false;
	private PPhysics physics;
	private SpriteRenderer spriteRenderer;
	private bool isGhost = false;
	private RaycastHit2D[] colResult = new RaycastHit2D[1];
	private bool firstStart = true;
	
	//--------------------------------------
	void Start() 
	{
		startX = CSTransform.GetX(transform);
		startY = CSTransform.GetY(transform);
		currentGravity = 0;
		physics = PPhysics.getPPhysics();
		spriteRenderer = GetComponent<SpriteRenderer>();
	}
	//---------------------------------------
	void FixedUpdate() 
	{
		if(firstStart) {
			firstStart = false;
			// 100 fixed steps in one frame settle the object before it is ever drawn mid-fall.
			for(int i=0 ; i<100 ; i++) {
				scanForGround(Time.fixedDeltaTime);
			}
		}
		if(!isGhost) {
			scanForGround(Time.fixedDeltaTime);
		}
		if(CSTransform.GetY(transform) < -50) {
			isGhost = true;
			Camera cam = Camera.main;
			float halfViewHeight = cam.orthographicSize;
						
			spriteRenderer.sprite = ghost;
			// Only y follows the camera (its bottom edge plus 20); x stays where it is.
			CSTransform.SetY(transform, CSTransform.GetY(cam.transform) - halfViewHeight + 20);
		}
	}
	//----------------------------------------
	private void scanForGround(float timeDelta)
	{
		Vector2 pos = transform.position;
		// After resting, the position is written back unchanged.
		if(!restOnGround) {
			perform(timeDelta, ref pos, ref currentGravity);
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
		// Gravity is the vertical step per frame at the level's 60 frames a second, scaled to the
		// frame's length. It approaches -GravityMax at rate 10.
		gravity = UtilMath.IncrementTowards(gravity, -physics.GravityMax, 10, timeDelta);
						
		float vx = 0;
		// Example: GravityMax 10 and a fixed step of 0.02 give a fastest fall of 10 × 0.02 × 60 =
		// 12 units per step.
		float vy = gravity*timeDelta*60.0f;
		pos.x += vx;
		pos.y += vy;
	}
}
