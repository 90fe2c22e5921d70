/*
 * Launches an object upward from its start point and lets gravity pull it back. On landing it
 * resets the object to the start and waits sleepTime before the next jump. Update and the gizmo
 * preview share perform, which steps the vertical speed and the position. Nothing moves until
 * inited is true.
 */
using UnityEngine;

public class ObstacleJumpingThing : MonoBehaviour {
	
	[Range(0.0f, 30.0f)] public float jumpPower = 10.0f;
	[Range(0.0f, 10.0f)] public float sleepTime = 1.0f;
	[Range(-1500.0f, 1500.0f)] public float xMovementPerSecond = 0.0f;
	[Range(1.0f, 50.0f)] public float speed = 10.0f;

	private float currentGravity;
	private float startX;
	private float startY;
	private float pendingSleepTime;
	
	public bool inited = true;
	
	void Start ()
	{
		startX = CSTransform.GetX(transform);
		startY = CSTransform.GetY(transform);
		// currentGravity is the vertical speed; it starts at jumpPower so each jump begins upward.
		currentGravity = jumpPower;
		
		if(UtilValnerel.waitsForInit(gameObject))
		{
			inited = false;
		}
	}
	
	void OnInit() {
		inited = true;
	}
	
	void Update ()
	{
		float timeDelta = TimeEx.GameDeltaTime;
		
		if(!inited)
			return;
		
		Vector2 pos = transform.position;
		
		if(pendingSleepTime > 0.0f)
		{
			pendingSleepTime -= timeDelta;
		}
		else
		{
			perform(timeDelta, ref pos, ref currentGravity);
			
			// Landing snaps both X and Y back to the start, so sideways drift from
			// xMovementPerSecond is undone on every jump.
			if(pos.y <= startY)
			{
				pos.y = startY;
				pos.x = startX;
				currentGravity = jumpPower;
				pendingSleepTime = sleepTime;
			}
		}
		
		CSTransform.SetValues(transform, pos.x, pos.y);
	}
	
	/// <summary>
	/// gravity is a Y step per frame at the level's 60 frames a second, scaled to the frame's length;
	/// it eases toward -GravityMax at speed.
	/// </summary>
	private void perform(float timeDelta, ref Vector2 pos, ref float gravity)
	{
		PPhysics physics = PPhysics.getPPhysics();
		
		gravity = UtilMath.IncrementTowards(gravity, -physics.GravityMax, speed, timeDelta);
		
		pos.x += xMovementPerSecond*timeDelta;
		// Example: a gravity of 10 over a 1/60 s frame adds 10 to Y.
		pos.y += gravity*timeDelta*60.0f;
	}
		
	public void onGameTriggerEvent(GameTriggerEvent trigger)
	{
		if(trigger.type == GameTriggerEvent.GameTrigger.Paused)
		{
			OnInit();
		}
	}
	public void OnDrawGizmosSelected()
    {

		StoredTransform st = new StoredTransform(gameObject);
		
		Color c = Color.red;
		c.a = 0.5f;
		
		float gravity = jumpPower;
		Vector2 pos = transform.position;
		float startY = transform.position.y;
		
		// Draws up to 500 preview poses, each ten fixed steps after the last, and stops once the
		// path drops below the start.
		for(int i=0;i<500;i++)
		{
			for(int ti=0;ti<10;ti++)
			{
				perform(TimeEx.FixedGameDeltaTime, ref pos, ref gravity);
			}
			
			// The i > 2 guard keeps the first few samples from ending the loop.
			if(i > 2 && pos.y < startY)
			{
				break;
			}
	
			CSTransform.SetValues(transform, pos.x, pos.y);
			UtilDraw.gizmosDrawSpriteTextureBounds(gameObject, c);
		}

		st.restore(gameObject);
	}
}
