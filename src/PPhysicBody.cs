/*
 * Moves a body that has a circle collider by hand, using 2D raycasts. move splits each requested
 * displacement into two halves and passes each to internMove. internMove casts eight rays around
 * the intended center, pulls the move back out of any overlap, and sets grounded, blocked,
 * headBlocked and groundAngle, which callers such as PPhysicController read on the next frame.
 * checkRay does each single cast and sorts hits into trigger and solid. OnEnable must run before
 * move, and Start must run before anything that needs rayLength, centerOffset or the shared
 * PPhysics settings.
 */
using UnityEngine;


/**
 * Rigidbody for PPhysics (Platform Physics).
 * Manuell movement of this body.
 * 
 * 
 * **/
[ RequireComponent( typeof(CircleCollider2D) ) ]
public class PPhysicBody : MonoBehaviour
{
    public LayerMask collisionMask;
	public bool climbSteps = true;

    /// <summary>
    /// Indices into dirs, hit, wasHit, lastHitCollider and rayLengthScales; they follow the order
    /// of the vectors built in OnEnable.
    /// </summary>
    public const int LEFT       = 0;
    public const int BOTTOM_LEFT        = 1;
    public const int BOTTOM		= 2;
    public const int BOTTOM_RIGHT        = 3;
    public const int RIGHT      = 4;
    public const int TOP_LEFT           = 5;
    public const int TOP		= 6;
    public const int TOP_RIGHT		= 7;


    [HideInInspector] 
    public bool grounded;
    [HideInInspector] 
    public bool blocked;
    [HideInInspector] 
    public bool headBlocked;
    
    [HideInInspector] 
    public float groundAngle;

	private Vector2 centerOffset;
	private float rayLength;
    private CircleCollider2D circleCollider;
    private RaycastHit2D[] hit;
	private bool[] wasHit;
	private Vector2[] dirs;
	private float[] rayLengthScales;

	/// <summary>
	/// Grounded result of the previous internMove call, ORed into grounded so that contact lasts
	/// one call longer after it is lost; only reset() clears it.
	/// </summary>
	private bool wasGrounded;

    private PPhysics physics;

	/// <summary>
	/// Two-slot buffer for RaycastNonAlloc, so checkRay sees at most two hits per ray.
	/// </summary>
	private RaycastHit2D[] internHit = new RaycastHit2D[2];

	private IPPhysicNotifyer collisionNotifyer;

	/// <summary>
	/// True when pressed between ground and ceiling, or while numOscillations is positive;
	/// PPhysicController then keeps speed and gravity at zero.
	/// </summary>
	[HideInInspector]
	public bool stuck {
		get {
			return (grounded && headBlocked) || numOscillations > 0;
		}
	}

	private Vector2 lastValidPosition;

	private int numOscillations;

	private Collider2D[] lastHitCollider;

	private bool ignoreMagicPath;

	private LayerMask collisionMaskWithoutMagicWay;

	void Start()
    {
        circleCollider = GetComponent<CircleCollider2D>();
		updateCollisionScale();
        physics = PPhysics.getPPhysics();
		// XOR flips the MagicPath layer bit, so when collisionMask contains that layer this copy
		// leaves it out; checkRay uses the copy while ignoreMagicPath is set.
		collisionMaskWithoutMagicWay.value = collisionMask.value ^ (1 << LayerMask.NameToLayer("MagicPath"));

        // The first component that implements IPPhysicNotifyer becomes the one receiver of
        // collision and abyss callbacks; with none, the callbacks are skipped.
        foreach (Component component in GetComponents(typeof(Component)))
        {
            if (component is IPPhysicNotifyer)
            {
                collisionNotifyer = (IPPhysicNotifyer)component;
                break;
            }
        }
    }
	
	public Vector2 getPhysicCenter() {
        return (Vector2) transform.position + centerOffset;
    }
	
	/// <summary>
	/// Both values scale by localScale.x alone and must be updated after a scale change, or the
	/// rays keep the old length. Example: radius 10 at scale 2 gives rayLength 20.
	/// </summary>
	public void updateCollisionScale() {
		centerOffset = circleCollider.offset * transform.localScale.x;
		rayLength = circleCollider.radius * transform.localScale.x;
	}

	void OnEnable()
    {
        // Diagonals are stored unnormalized; internMove normalizes them in place before casting.
        dirs = new Vector2[]
        {
            new Vector2(-1, 0), new Vector2(-1, -1), new Vector2(0, -1), new Vector2(1, -1), 
            new Vector2( 1, 0), new Vector2(-1, 1), new Vector2(0, 1), new Vector2(1, 1)
        };
        hit = new RaycastHit2D[dirs.Length];
		lastHitCollider = new Collider2D[dirs.Length];
		wasHit = new bool[dirs.Length];

		// The BOTTOM and RIGHT rays reach 1.3 times the radius, and the other rays reach exactly
		// the radius.
		rayLengthScales = new float[]{
			1f, 1f,
			1.3f, 1f,
			1.3f, 1f, 1f, 1f, 
		};
    }

	/// <summary>
	/// Indices out of range give null. Each entry is cleared at the start of move and then holds
	/// the solid collider hit in that direction; the second half-move overwrites the first.
	/// </summary>
	public Collider2D getLastHitCollider(int scanDirection) {
		if (scanDirection < 0 || scanDirection >= lastHitCollider.Length) {
			return null;
		}
		return lastHitCollider[scanDirection];
	}

    /*
     * Moves the game object into the direction of the parameter move.
     * The move vector will change in case of obstacles.
     */
	public void move(Vector2 move)
    {

		lastValidPosition = (Vector2) transform.position;
        Vector2 currentPosition = (Vector2) transform.position;
		Vector2 verifiedMove = new Vector2(0, 0);
		for (int i=0; i<lastHitCollider.Length; i++) {
			lastHitCollider[i] = null;
		}

        // Halving lets the second check start from the first half's corrected position; a half
        // that internMove rejects adds nothing to verifiedMove.
        Vector2 firstHalfMove = move;
        firstHalfMove.Scale(new Vector2(0.5f, 0.5f));
        if (internMove(currentPosition, ref firstHalfMove, 0))
        { 
            verifiedMove += firstHalfMove;
            currentPosition += firstHalfMove;
        }
		
		// internMove overwrites the flags on every call, so the first half's values are saved here
		// and ORed back in after the second half.
		bool firstHalfBlocked = blocked;
		bool firstHalfHeadBlocked = headBlocked;
		bool firstHalfGrounded = grounded;

        Vector2 secondHalfMove = move;
        secondHalfMove.Scale(new Vector2(0.5f, 0.5f));
		if (internMove(currentPosition, ref secondHalfMove, 1))
        { 
            verifiedMove += secondHalfMove;
        }
		
		blocked = blocked || firstHalfBlocked;
		headBlocked = headBlocked || firstHalfHeadBlocked;
		grounded = grounded || firstHalfGrounded;
		
        transform.Translate( verifiedMove, Space.World );

		// Step climbing uses three rightward rays 12, 17 and 22 units above the center, cast from
		// halfway along the move from the last position, with lengths of 1.43, 1.56 and 1.69 times
		// rayLength; if none hits a solid collider, the step counts as low enough to climb.
		if (climbSteps && blocked) {

			Vector2 climbOffset;
			climbOffset = new Vector2();

			bool climbStep = true;
			float climbRange = rayLength * 1 ;
			for (int i=1; i<=3; i++) {
				climbRange = rayLength * (1 + i * 0.1f) * rayLengthScales[PPhysicBody.RIGHT];
				climbOffset.y = 7 + i * 5;
				// hit[0] is reused as scratch here, overwriting the LEFT slot.
				HitType hitInFrontOfLastPosition = checkRay( lastValidPosition + move * 0.5f + centerOffset + climbOffset, new Vector2( 1,  0), ref hit[0], climbRange );
				if (hitInFrontOfLastPosition == HitType.Hit || hitInFrontOfLastPosition == HitType.HitAndTrigger) {
					climbStep = false;
				}
			}

			if (climbStep) {
				// A down ray of 1.8 times rayLength confirms ground under the step; the translate
				// then cancels the verified vertical motion and lifts the body 5 units.
				HitType hitDown = checkRay( lastValidPosition + move * 0.5f + centerOffset, new Vector2( 0,  -1), ref hit[0], rayLength * 1.8f );
				if (hitDown == HitType.Hit || hitDown == HitType.HitAndTrigger) {
					grounded = true;
					transform.Translate(new Vector2(0, -verifiedMove.y + 5), Space.World);
				}
			}
		}
		
		if (physics.DebugDraw) {
			Vector2 nowPosition = (Vector2) transform.position + verifiedMove + centerOffset;
	        if (blocked) {
	            UtilDraw.drawCross(nowPosition + new Vector2(40 * Mathf.Sign(move.x), 0), Color.red, 8);
	        }
	        if (headBlocked) {
	            UtilDraw.drawCross(nowPosition + new Vector2(0, 40), Color.red, 8);
	        }
	        if (grounded) {
	            UtilDraw.drawCross(nowPosition - new Vector2(0, 40), Color.yellow, 8);
	        }
			if (numOscillations > 0 && physics.DebugDraw) {
				nowPosition = nowPosition + new Vector2(-30, 40);
				Debug.DrawLine(nowPosition,  nowPosition + new Vector2(-3, 10), Color.green);
				Debug.DrawLine(nowPosition + new Vector2(-3, 10),  nowPosition + new Vector2(-6, 0), Color.green);
				Debug.DrawLine(nowPosition + new Vector2(-6, 0),  nowPosition + new Vector2(-9, 10), Color.green);
			}
		}
	}



    /// <summary>
    /// Returns false and zeroes move when any ray hits within 1 unit of the intended center,
    /// treating the body as embedded; otherwise it subtracts the overlap correction from move and
    /// returns true.
    /// </summary>
    private bool internMove(Vector2 currentPosition, ref Vector2 move, int iteration)
    {
        Vector2 originalMove = move;

        // Rays are cast from the center after the move, so collisions are tested where the body
        // would end up.
        Vector2 currentAndIntentedPosition = currentPosition + centerOffset + move;
        grounded = false;
        blocked = false;

        // At or below PPhysics.AbyssPosition the body counts as grounded, any downward component
        // is dropped and the notifier is told, but the ray checks below still run.
        if ( currentAndIntentedPosition.y <= PPhysics.AbyssPosition )
        {
            grounded = true;
            if (move.y < 0) { move.y = 0; }
			if (collisionNotifyer != null) {
				collisionNotifyer.onPPhysicAbyss(gameObject);
			}
        }
        Vector2 minimumTranslation = new Vector2();
        Vector2 maximumTranslation = new Vector2();
        
        for (int i = 0; i < dirs.Length; i++)
        {
            dirs[i] = dirs[i].normalized;
			wasHit[i] = false;

			float rayGrowth = rayLength * rayLengthScales[i];
            HitType hitType = checkRay(currentAndIntentedPosition, dirs[i], ref hit[i], rayGrowth);
            
			if (hitType == HitType.Hit || hitType == HitType.HitAndTrigger) {
				wasHit[i] = true;

				if ((currentAndIntentedPosition - hit[i].point).sqrMagnitude <= 1) {
					reset();
					move.x = 0;
					move.y = 0;
					return false;
				}
           
	            // Overlap is how far the ray's full reach passes the hit point. Example: a BOTTOM
	            // ray of length 13 that hits 5 below the center gives overlap (0, -8), so
	            // backtrack.y becomes -8 and move.y grows by 8, lifting the body out.
	            Vector2 overlap = (currentAndIntentedPosition + dirs[i] * rayGrowth) - hit[i].point;
	            // Per axis, the most negative and most positive overlaps are kept apart and then
	            // summed, so opposite walls partly cancel. Example: min.x -3 and max.x 2 give
	            // backtrack.x -1.
	            if (overlap.x < 0) { minimumTranslation.x = Mathf.Min(overlap.x, minimumTranslation.x); }
	                else if (overlap.x > 0) { maximumTranslation.x = Mathf.Max(overlap.x, maximumTranslation.x); }
	            if (overlap.y < 0) { minimumTranslation.y = Mathf.Min(overlap.y, minimumTranslation.y); }
	                else if (overlap.y > 0) { maximumTranslation.y = Mathf.Max(overlap.y, maximumTranslation.y); }
                    
				lastHitCollider[i] = hit[i].collider;
			}
            
			// Trigger hits notify but do not block, and one collider may be reported by several
			// rays in a single call.
			if (hitType == HitType.Hit || hitType == HitType.Trigger || hitType == HitType.HitAndTrigger) {
				if (collisionNotifyer != null) {
					if (hit[i].collider != null) {
						collisionNotifyer.onPPhysicCollision(gameObject, hit[i].collider);
					}
				}
			}
		
        }
        headBlocked = false;
        groundAngle = float.MaxValue;
		
		headBlocked = ( wasHit[TOP] || wasHit[TOP_LEFT] || wasHit[TOP_RIGHT] );
        
        // groundAngle is in degrees and comes from the line between two bottom hit points; it is
        // positive when the ground rises to the right. Example: BOTTOM_LEFT at (-5,-5) and
        // BOTTOM_RIGHT at (5,0) give atan2(5,10) ≈ 26.6. A lone diagonal hit gives ±45, a wall
        // case keeps float.MaxValue, and that value marks no usable ground.
        if (wasHit[BOTTOM] && !wasHit[BOTTOM_RIGHT] && !wasHit[BOTTOM_LEFT] ) {
			//downwards
            groundAngle = 0;
        }
		else if (wasHit[BOTTOM_RIGHT] && wasHit[BOTTOM_LEFT] ) {
			//downwards
			groundAngle = Mathf.Rad2Deg * angle(hit[BOTTOM_LEFT].point,  hit[BOTTOM_RIGHT].point);
		}
		else if (wasHit[BOTTOM] && wasHit[BOTTOM_LEFT] ) {
			//downwards
			groundAngle = Mathf.Rad2Deg * angle(hit[BOTTOM_LEFT].point,  hit[BOTTOM].point);
		}
		else if (wasHit[BOTTOM] && wasHit[BOTTOM_RIGHT] ) {
			//upwards
			groundAngle = Mathf.Rad2Deg * angle(hit[BOTTOM].point,  hit[BOTTOM_RIGHT].point);
		}
		else if ( (!wasHit[BOTTOM] && wasHit[LEFT] && wasHit[BOTTOM_LEFT] ) 
           	 || (!wasHit[BOTTOM] && wasHit[RIGHT] && wasHit[BOTTOM_RIGHT] )) {
			//nothing
		}
		else {
			if (wasHit[BOTTOM_RIGHT]) {
				groundAngle = 45;
			}
			else if (wasHit[BOTTOM_LEFT] ) {
				groundAngle = -45;
			}
		}

		
		// The body is blocked when a side ray hits along with bottom ground, or when a side ray
		// and its lower diagonal hit without bottom ground.
		if ( ( wasHit[BOTTOM] && wasHit[LEFT] ) 
			 || (!wasHit[BOTTOM] && wasHit[LEFT]  && wasHit[BOTTOM_LEFT])) 
		{
			blocked = true;
		}
		else if ( ( wasHit[BOTTOM] && wasHit[RIGHT] ) || (!wasHit[BOTTOM] && wasHit[RIGHT] && wasHit[BOTTOM_RIGHT] ) ) {
			blocked = true;
		}
		
		// When groundAngle and move.x have the same sign the body is climbing, which counts as
		// grounded up to 45 degrees; descending counts up to 35 degrees. Mathf.Sign returns 1 for
		// 0, so flat ground with no horizontal move takes the climbing branch. If no angle was
		// found, grounded stays as it was set above.
		if (groundAngle == float.MaxValue) {
			groundAngle = 0;
		}
		else if (Mathf.Sign(groundAngle) == Mathf.Sign(move.x) ) {
			//uphill
			if (Mathf.Abs(groundAngle) <= 45f) {
			   	grounded = true;
			}
		}
		else if (Mathf.Abs(groundAngle) <= 35) {
		   	//downhill
			grounded = true;
		}
        Vector2 backtrack = new Vector2(maximumTranslation.x + minimumTranslation.x, maximumTranslation.y + minimumTranslation.y);

        if (physics.DebugDraw)
        {
            Vector2 drawOffset = new Vector2(0, 10);
            Debug.DrawLine(currentAndIntentedPosition + drawOffset, currentAndIntentedPosition - backtrack + drawOffset, Color.black);
            drawOffset.y++;
            Debug.DrawLine(currentAndIntentedPosition + drawOffset, currentAndIntentedPosition - backtrack + drawOffset, Color.yellow);
            
            Vector3 startPoint = (Vector3 )currentAndIntentedPosition + new Vector3(0, -rayLength, 0);
            float growth = 20f;
            Debug.DrawLine(startPoint - Quaternion.Euler( new Vector3(0, 0, groundAngle) ) * new Vector3(-growth, 0, 0), startPoint - Quaternion.Euler( new Vector3(0, 0, groundAngle) ) * new Vector3(growth, 0, 0), Color.yellow);
        }

        move.x -= backtrack.x;
        move.y -= backtrack.y;
        
        if (physics.DebugPausePhysics)
        {
            //stop in next iteration
            move.x = 0;
            move.y = 0;
        }

        // Through wasGrounded, the second half-move inherits the first half's ground, and the
        // first half inherits the previous frame's second half.
        bool groundedThisCall = grounded;
        //remember the ground state, for next calling of this class
        grounded = grounded || wasGrounded; 
        wasGrounded = groundedThisCall;
        
        if (physics.DebugLog)
        {
            Debug.Log(iteration + ">> move:" + move + " back:" + backtrack + " => d:" + move + " g:" + grounded + " b:" + blocked + " stuck:" + stuck + " ga:" + groundAngle + " speed:" + move.magnitude + " aimSpeed:" + originalMove.magnitude);
        }
        return true;
    }


    /// <summary>
    /// Also clears wasGrounded, so the next internMove starts without inherited ground.
    /// </summary>
    public void reset()
    {
        blocked = false;
        grounded = false;
        headBlocked = false;
        wasGrounded = false;
    }

    /// <summary>
    /// Returns radians; callers convert them with Rad2Deg.
    /// </summary>
    private float angle(Vector2 p1, Vector2 p2)
    {
        Vector2 v = p2 - p1;
        return Mathf.Atan2(v.y, v.x);
    }

    private enum HitType {
		None = 0, Trigger = 1, Hit = 2, HitAndTrigger = 3
	};
    
    /// <summary>
    /// One hit is classified by isTrigger. With two hits, the solid one goes to outHit whenever
    /// there is one, and with two hits of the same kind the second is used. On None, outHit is left
    /// unchanged.
    /// </summary>
    private HitType checkRay(Vector2 origin, Vector2 direction, ref RaycastHit2D outHit, float rayLen)
    {
        int foundHits = Physics2D.RaycastNonAlloc(origin, direction, internHit, rayLen, ignoreMagicPath ? collisionMaskWithoutMagicWay : collisionMask);
        if (foundHits == 1) {
            
            if (physics.DebugDraw) {
                if (internHit[0].collider.isTrigger)
                {
                    Debug.DrawRay(origin, new Vector3(direction.x, direction.y, 0) * rayLen, Color.gray);
                }
                else
                {
                    Debug.DrawRay(origin, new Vector3(direction.x, direction.y, 0) * rayLen, Color.red);
                }
                UtilDraw.drawCross( internHit[0].point, Color.white, 3);
            }
            
            outHit = internHit[0];
            return internHit[0].collider.isTrigger ? HitType.Trigger : HitType.Hit;
        }
        else if (foundHits == 2) {
            int foundHitNonTrigger = -1;
            int foundHitTrigger = -1;
            for (int i=0; i < foundHits; i++) {
                if (physics.DebugDraw) {
                    if (internHit[i].collider.isTrigger)
                    {
                        Debug.DrawRay(origin, new Vector3(direction.x, direction.y, 0) * rayLen, Color.gray);
                    }
                    else
                    {
                        Debug.DrawRay(origin, new Vector3(direction.x, direction.y, 0) * rayLen, Color.red);
                    }
                    UtilDraw.drawCross(internHit[i].point, Color.white, 3);
                }

                if (internHit[i].collider.isTrigger) {
                    foundHitTrigger = i;
                }
                else {
                    foundHitNonTrigger = i;
                }
            }
            if (foundHitNonTrigger > -1 && foundHitTrigger > -1) {
                outHit = internHit[foundHitNonTrigger];
                return HitType.HitAndTrigger;
            }
            else if (foundHitNonTrigger > -1) {
                outHit = internHit[foundHitNonTrigger];
                return HitType.Hit;
            }
            else {
                outHit = internHit[foundHitTrigger];
                return HitType.Trigger;
            }
        }
        else {
            if (physics.DebugDraw)
            {
                Debug.DrawRay(origin, new Vector3(direction.x, direction.y, 0) * rayLen, Color.green);
            }
        }
        return HitType.None;
    }
}
