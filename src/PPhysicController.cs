/*
 * Drives a PPhysicBody each frame: it turns targetSpeed, gravity and slope into a displacement for
 * physicBody.move and reads the flags the previous move left. A push passes through None, Notified
 * and Executing. push records it, and the next Update still moves with the current amountToMove
 * before switching to Executing. The push velocity then runs until the body touches a wall, ground
 * or ceiling. isSlow reports whether horizontal motion has nearly stopped, but only after
 * OnGlobalLevelPhysicsStarts has been called.
 */
using UnityEngine;







/**
 * Controls the PPhysicsBody.
 * 
 * 
 * 
 * 
 * 
 * **/
[ RequireComponent( typeof(PPhysicBody) ) ]
public class PPhysicController : MonoBehaviour
{
	public float acceleration = 30.0f;
	public float gravityMultiplyer = 1.0f;
	public float targetSpeed = 20f;
	public bool useAcceleration = true;


    public enum ForceState { None, Notified, Executing }

	private float currentSpeed;
	private float currentGravity;
	private Vector2 amountToMove;

	private PPhysicBody physicBody;
    private PPhysics physics;

	public float lastDeltaX;
	public float stopDetectionSmoothness = 0.1f;

    private Vector2 pushedDir;
    private float pushedPower;
    private ForceState pushed;

    [HideInInspector]
    public Vector2 platformVec;

    private float slownessDetectionDeltaX;
    private const float gravityPower = 1200f;
	private bool started;
	private bool firstUpdate = true;
	private float slowDetectionCooldownTimer;
	
	
    void Start () {
		physicBody = GetComponent<PPhysicBody>();
        physics = PPhysics.getPPhysics();
	}

    public void push(float power, Vector2 pushDir)
    {
        pushed = ForceState.Notified;
        pushedDir = pushDir;
        pushedPower = power;
        // With a direction, the launch velocity is set at once; the one-argument overload leaves
        // amountToMove alone and lets Update aim the push along the ground normal.
        amountToMove = pushDir.normalized * power;
    }

    public void push(float power)
    {
        pushed = ForceState.Notified;
        pushedPower = power;
        pushedDir.x = 0;
        pushedDir.y = 0;
    }

    public bool isPushed()
    {
        return pushed != ForceState.None;
    }

    public void reset()
    {
        currentGravity = 0f;
    }

	void Update () {
        float deltaTime = TimeEx.GameDeltaTime;
        if (deltaTime > 0.1f)
        {
            //paused by tutorial
            return;
        }
		
		if (slowDetectionCooldownTimer > 0) {
			slowDetectionCooldownTimer -= deltaTime;
		}
		
		float xTmp = CSTransform.GetX(transform);
		float yTmp = CSTransform.GetY(transform);
		
		// These flags come from the previous frame's move; zeroing speed when blocked makes
		// acceleration restart from rest.
		if (pushed != ForceState.Executing)
        {
	        if (physicBody.grounded || physicBody.stuck)
	        {
	            currentGravity = 0;
	        }
	        if (physicBody.blocked || physicBody.stuck)
	        {
	            currentSpeed = 0;
	        }
		}


        if (physics.DebugPausePhysics)
        {
			physicBody.move(new Vector2(0, 0));
			return;
		}
		
		if (!physicBody.stuck) {
			if (useAcceleration) {
				currentSpeed = UtilMath.IncrementTowards( currentSpeed, targetSpeed, acceleration , deltaTime);
			}
			else {
				currentSpeed = targetSpeed;
			}
		}
		// Any push state restarts the 0.3 s cooldown, so isSlow stays false during a push and for
		// 0.3 s after it ends.
		if (pushed != ForceState.None) {
			slowDetectionCooldownTimer = 0.3f;
		}

        if (pushed == ForceState.Executing)
        {
            if (physicBody.blocked || physicBody.grounded || physicBody.headBlocked)
            {
                pushed = ForceState.None;
                currentSpeed = 0;
                currentGravity = 0;
            }
            // During a push only y is pulled toward -GravityMax; x keeps its launch value.
            amountToMove.y = UtilMath.IncrementTowards(amountToMove.y, -physics.GravityMax, gravityPower, deltaTime);
        }
        else if (pushed != ForceState.Notified)
        {

            // Walking uphill on a slope steeper than 1 degree rotates the speed onto the slope and
            // scales it by 1.4, with no gravity. Example: currentSpeed -20 at groundAngle -30
            // gives (-17.3, 10), then (-24.2, 14) per second, moving left and up.
            if (!physicBody.blocked && physicBody.grounded && Mathf.Sign(currentSpeed) == Mathf.Sign(physicBody.
				groundAngle) && Mathf.Abs(physicBody.groundAngle) > 1) 
            {


                Vector2 speedDirectionVector = new Vector2(currentSpeed, 0);
                speedDirectionVector = Quaternion.Euler(0, 0, physicBody.groundAngle) * speedDirectionVector * 1.4f;
                amountToMove.x = speedDirectionVector.x;
                amountToMove.y = speedDirectionVector.y;
            
            }
            else 
            {
                currentGravity = UtilMath.IncrementTowards(currentGravity, -physics.GravityMax, gravityPower, deltaTime);
                amountToMove.x = currentSpeed;
                amountToMove.y = currentGravity;
            }
        }
	

		// platformVec is added as a raw offset each frame, not scaled by deltaTime, and before the
		// collision move.
		transform.position = transform.position + new Vector3(platformVec.x, platformVec.y, 0);
		physicBody.move(amountToMove * deltaTime);
		
		if (pushed == ForceState.Notified) 
        {
			pushed = ForceState.Executing;
			currentGravity = 0;
			currentSpeed = 0;
			physicBody.reset();
			// Without a direction, the push goes along up rotated by groundAngle, away from the
			// slope surface, with length pushedPower.
			if (pushedDir.x == 0 && pushedDir.y == 0) {
				Vector2 speedDirectionVector = new Vector2(0, 1);
			    speedDirectionVector = Quaternion.Euler(0, 0, physicBody.groundAngle) * speedDirectionVector;
				amountToMove = speedDirectionVector.normalized * pushedPower;
			}
		}
		
		// The measured change includes the platform offset, step climbing and collision
		// corrections.
		xTmp = transform.position.x - xTmp;
		yTmp = transform.position.y - yTmp;
		if (started) {
			// Smoothed horizontal movement per frame. isSlow compares its size to 0.1, and pushes pause
			// that check for 0.3 s.
			slownessDetectionDeltaX = UtilMath.SmoothValue(slownessDetectionDeltaX, xTmp, stopDetectionSmoothness);
		}

		lastDeltaX = xTmp;

		firstUpdate = false;
	
	}

	public void OnGlobalLevelPhysicsStarts() {
		started = true;
	}
	
	public bool isSlow() {
		return Mathf.Abs(slownessDetectionDeltaX) < 0.1f && started && !firstUpdate && slowDetectionCooldownTimer <= 0;
	}
}
