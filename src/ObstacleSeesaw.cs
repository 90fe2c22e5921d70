/*
 * Tilts a seesaw about Z when the player or an enemy touches it. A touch records the toucher's
 * position. For 0.1 s after it, Update sets seesawPower from how far off centre the toucher is and
 * on which side. The power drives the tilt, which is clamped to maxRot either way, and damping
 * nudges the power back each frame. The first touch also spawns touchSound once.
 */
using UnityEngine;

public class ObstacleSeesaw : MonoBehaviour {
	
	public float maxRot = 35.0f;
	public float damping = 0.1f;
	public float power = 40.0f;
	public GameObject touchSound;
	
	private Vector2 headSpriteSize;
	private Vector2 lastValnerelPos;
	private float seesawPower = 0.0f;
	/// <summary>
	/// Starts above 0.1, so no touch is assumed before the first collision.
	/// </summary>
	private float timeSinceLastValnerelTouch = 4711.0f;
	private float rot;
	private bool firstTimeTouch = true;
	
	private float startRot;
	
	// Use this for initialization
	void Start () {
		SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
		// Sprite rect size in pixels scaled by the local scale; only x is used, as the half-width
		// for the off-centre ratio.
		headSpriteSize = spriteRenderer.sprite.rect.size;
		headSpriteSize.x *= transform.localScale.x;
		headSpriteSize.y *= transform.localScale.y;
		
		startRot = CSTransform.GetRotZ(transform);
	}
	
	// Update is called once per frame
	void Update ()
	{
		float timeDelta = TimeEx.GameDeltaTime;
		
		if(timeSinceLastValnerelTouch <= 0.1f)
		{
			Vector2 offsetAxis = (lastValnerelPos) - (Vector2) transform.position;
			float distanceToCenterOnAxis = offsetAxis.magnitude;
			// Example: a half-width of 2 and a toucher 1 unit away give 0.5, and anything beyond
			// the half-width clamps to 1. The distance is the full 2D magnitude, not just X.
			float howFarFromCenter = Mathf.Clamp01(distanceToCenterOnAxis / (headSpriteSize.x * 0.5f));
			
			// A toucher left of centre gives positive power, which raises the angle; one on the
			// right gives negative power.
			if(lastValnerelPos.x < CSTransform.GetX(transform))
			{
				seesawPower = howFarFromCenter;
			}
			else
			{
				seesawPower = -howFarFromCenter;
			}
		}
		if(seesawPower != 0.0f)
		{
			// Example: power 40, seesawPower 0.5 and a 0.02 s frame add 0.4 degrees.
			rot += seesawPower * power * timeDelta;
			if(rot > maxRot)
			{
				rot = maxRot;
			}
			else if(rot < -maxRot)
			{
				rot = -maxRot;
			}
			
			CSTransform.SetRotZ(transform, startRot + rot);
			
			if(rot < 0.0f)
			{
				// Damping is applied once per frame and is not scaled by frame time.
				seesawPower += damping;
			}
			else
			{
				seesawPower -= damping;
			}
			
			if(Mathf.Abs(seesawPower) < 0.00001f)
			{
				seesawPower = 0.0f;
			}
			
		}
		
		timeSinceLastValnerelTouch += timeDelta;
	
	}
	
	void onValnerelTouch(GameObject valnerel)
	{
		if(firstTimeTouch)
		{
			if(touchSound != null)
				Instantiate(touchSound);
			
			firstTimeTouch = false;
		}
		
		timeSinceLastValnerelTouch = 0.0f;
		
		lastValnerelPos = (Vector2) valnerel.transform.position;
	}
	
	public void collisionWithValnerelObject(GameObject valnerel)
	{
		onValnerelTouch(valnerel);
	}
	
	public void collisionWithEnemyObject(GameObject valnerel)
	{
		onValnerelTouch(valnerel);	
	}
}
