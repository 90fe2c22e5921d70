/*
 * Moves a body along the ground at a constant speed, applying gravity and turning around at
 * obstacles, ledges or fixed borders. Start caches the physics, fixes the borders around the start
 * x, mirrors the sprite for a left start and builds a three-state machine: wait, then run on
 * "attack", then turn on "turn", and back to run after turnDuration. Update advances the machine
 * and calls doPhysics, which moves the scan point, snaps it to the ground, decides when to fire
 * "turn" and writes the position back. While turning, the direction and the x scale flip once,
 * halfway through.
 */
using UnityEngine;

/*
* GroundWalker, walks until stuck or abyss, turns on both
*/

[RequireComponent(typeof(PPhysicSimpleBody))]
public class GroundWalker : MonoBehaviour, IXMachineObject
{
    public float speedPixelPerSeconds = 50;
    public LayerMask ground;
    public bool turnOnAbyss = true;
	public bool turnOnBorder = false;

	[Range(0, 2500)]
	public int leftBorder = 100;
	[Range(0, 2500)]
	public int rightBorder = 100;

	public PPhysicSimpleBody.WalkDir dir;
    private bool inited = true;

	private bool _debug_started = false;
	private PPhysics physics;
	private PPhysicSimpleBody physicBody;
	/// <summary>
	/// A single result object that every scanCollision call reuses.
	/// </summary>
	private PPhysicSimpleBodyCollision scanResult = new PPhysicSimpleBodyCollision();
	/// <summary>
	/// Vertical speed that ramps toward -GravityMax while falling and resets to 0 on ground
	/// contact.
	/// </summary>
	private float currentGravity = 0.0f;

	/// <summary>
	/// World x limits computed once in Start, so moving the object afterwards does not move them.
	/// </summary>
	private float fixedLeftBorder;
	private float fixedRightBorder;

	private XMachinePlayer behavior;
	private XStateMachine machine = new XStateMachine("GroundWalker");
	private XState stateWait = new XState(null);
	private XState stateRun = new XState(null);
	private XState stateTurn = new XState(null);
	/// <summary>
	/// The direction on entering the turn state, compared in Update so the flip happens only once
	/// per turn.
	/// </summary>
	private PPhysicSimpleBody.WalkDir startTurnDir;

	private const float turnDuration = 0.333125f;

	void Start()
	{
		this.physics = PPhysics.getPPhysics();
		this.physicBody = this.GetComponent<PPhysicSimpleBody>();
		// Example: at x 500 with both borders 100, the limits are 400 and 600.
		this.fixedLeftBorder = this.transform.position.x - this.leftBorder;
		this.fixedRightBorder = this.transform.position.x + this.rightBorder;
		this._debug_started = true;

		if (this.dir == PPhysicSimpleBody.WalkDir.Left) 
		{
			// A left start negates the x scale so the sprite faces left.
			CSTransform.SetScaleXY (this.transform, -CSTransform.GetScaleX (this.transform), CSTransform.GetScaleY (this.transform));
		}
		
		createStateMachine ();

		// Objects that wait for init stay in stateWait until OnInit fires "attack"; all others are
		// put straight into the run state.
		if (UtilValnerel.waitsForInit (this.gameObject)) 
		{
			this.inited = false;
		}
        else
        {
        	this.behavior.CurrentState = this.stateRun;
        }
	}

	private void createStateMachine()
	{
		this.machine.setStartState(this.stateWait);

		this.machine.connectTrigger(this.stateWait, this.stateRun, "attack");
        this.machine.connectTrigger(this.stateRun, this.stateTurn, "turn");
        this.machine.connectWait(this.stateTurn, this.stateRun, turnDuration);

        this.behavior = new XMachinePlayer(this.machine, this);
	}

	public GameObject getGameObject()
	{
		return this.gameObject;
	}

	void OnInit()
    {
        this.inited = true;
        // "attack" is the only transition out of stateWait.
        this.behavior.setTrigger("attack");
    }

	public void onNewState(XState oldState, XState newState, float timeInOldState)
    {
    	if (newState == this.stateRun)
    	{
    		if (this.GetComponent<Animator>() != null)
    		{
    			this.GetComponent<Animator>().SetTrigger("run");
    		}
    	}
    	else if (newState == this.stateTurn)
    	{
    		// After the flip, dir no longer equals this value, which stops Update from flipping
    		// again in the same turn.
    		startTurnDir = this.dir;

    		if (this.GetComponent<Animator>() != null)
    		{
    			this.GetComponent<Animator>().SetTrigger("turn");
    		}
    	}
	}

	void Update()
	{
		float _dt = TimeEx.GameDeltaTime;
		// Frames longer than 0.1 s are skipped entirely, so the machine's timers do not advance
		// either.
		if (_dt > 0.1f) return;

		XState state = this.behavior.update(_dt);

		if (state == this.stateRun)
		{
    		this.doPhysics(true, _dt);
    	}
    	else if (state == this.stateTurn)
    	{
    		// Halfway through the 0.333 s turn (about 0.167 s) the direction reverses and the
    		// sprite mirrors. doPhysics still runs without a horizontal step, so gravity keeps
    		// acting.
    		if (this.startTurnDir == this.dir && this.behavior.getTimeInStatePercent(turnDuration) > 0.5f)
    		{
    			this.dir = this.physicBody.getOppositDir (this.dir);

    			CSTransform.SetScaleXY (this.transform, -CSTransform.GetScaleX (this.transform), CSTransform.GetScaleY (this.transform));

    		}

    		this.doPhysics(false, _dt);
    	}
    	else if (state == this.stateWait)
    	{
    		this.doPhysics(false, _dt);
    	}
	}

	private void doPhysics(bool run, float _dt)
	{
        // global seen global
        Vector2 scanCenterPoint = (Vector2)this.transform.position + this.physicBody.scanOffset;
        // animation step
        this.currentGravity = UtilMath.IncrementTowards(this.currentGravity, -this.physics.GravityMax, 15.0f, _dt);
        float dirSign = (this.dir == PPhysicSimpleBody.WalkDir.Left ? -1 : 1);
        // Example: 50 px/s at dt 0.02 moving left gives a step of -1. When run is false the step
        // is 0 and only gravity moves the body.
        float step = (run ? 1 : 0) * (this.speedPixelPerSeconds * _dt * dirSign);
        // gravity is a step per frame at the level's 60 frames a second, scaled to the frame's length.
        float stepGravity = this.currentGravity * _dt * 60.0f;

        scanCenterPoint.x += step; scanCenterPoint.y += stepGravity;

        this.physicBody.scanCollision(scanCenterPoint, this.dir, scanResult, this.ground);
        if (scanResult.grounded) //< set back when grounded
        {
            this.currentGravity = 0.0f;
            // The offset is the gap between where the ground point should be (scanRadius below the
            // scanned center) and where it was found. Subtracting it puts the center exactly
            // scanRadius above the contact.
            Vector2 groundBackOffset = new Vector2(0.0f, -this.physicBody.scanRadius) - (scanResult.groundPoint - scanResult.centerPoint);
            scanCenterPoint -= groundBackOffset;

			DetectEnemy detectEnemy = scanResult.groundCollider.gameObject.GetComponent<DetectEnemy>();
			// Tells a DetectEnemy on the ground collider that this walker stands on it.
			if (detectEnemy != null) detectEnemy.sendWithEnemy(this.gameObject);
        }

        // check borders not running against something, ignore other directions and gravity
        if (scanResult.stuck || (scanResult.grounded && scanResult.abyssDetected && this.turnOnAbyss))
        {
            // Only the horizontal step is undone; the gravity and ground snap of this frame are
            // kept.
            scanCenterPoint.x -= step; // reset to previous step
           	this.behavior.setTrigger ("turn");
        }
		else if (this.turnOnBorder) 
		{
			// The test uses the edge of the scan circle and only the side being walked toward, so
			// after turning the walker can leave the border it just touched.
			if (dir == PPhysicSimpleBody.WalkDir.Left && scanCenterPoint.x - physicBody.scanRadius <= this.fixedLeftBorder) 
			{
				this.behavior.setTrigger ("turn");
			} 
			else if (dir == PPhysicSimpleBody.WalkDir.Right && scanCenterPoint.x + physicBody.scanRadius >= this.fixedRightBorder) 
			{
				this.behavior.setTrigger ("turn");
			}
		}

        // The scan point is the position plus scanOffset, so subtracting the offset converts it
        // back to the transform position.
        this.transform.position = scanCenterPoint - this.physicBody.scanOffset;
	}

	public void OnDrawGizmosSelected()
	{
		if (!this.turnOnBorder) return;

		float borderHeigth = 8000.0f;
		Color c = new Color (1.0f, 1.0f, 1.0f, 0.5f);

		// After Start the fixed borders are drawn. Before that, the borders are computed from the
		// current position, so they follow the object while it is moved in the editor.
		if (_debug_started) 
		{	
			float borderLeft = this.fixedLeftBorder;
			float borderRight = this.fixedRightBorder;
			float borderDown = this.transform.position.y - borderHeigth * 0.5f;

			// Each border is drawn as a translucent bar 10 units wide and 8000 tall, placed just
			// outside the limit.
			UtilDraw.gizmosDrawBoxFilled (borderLeft - 10.0f, borderDown, 10.0f, borderHeigth, c);
			UtilDraw.gizmosDrawBoxFilled (borderRight, borderDown, 10.0f, borderHeigth, c);
		}
		else
		{
			float leftDistance = this.leftBorder;
			float rightDistance = this.rightBorder;

			float centerX = this.transform.position.x;
			float borderDown = this.transform.position.y - borderHeigth * 0.5f;

			UtilDraw.gizmosDrawBoxFilled (centerX - leftDistance - 10.0f, borderDown, 10.0f, borderHeigth, c);
			UtilDraw.gizmosDrawBoxFilled (centerX + rightDistance, borderDown, 10.0f, borderHeigth, c);
		}
	}
}
