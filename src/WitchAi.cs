/*
 * Drives a pursuer that trails the main character from the left, follows its height while steering
 * around level geometry found by vertical raycasts, and kills it by passing its x. Update
 * dispatches on an internal state: the fly, hide and shooting states advance through fly and
 * testKillValnerel, while the abort, grab and carry-home states script their own motion. Each
 * state only writes a target into smoothPosition; updateSmoothPosition then eases the transform
 * toward it and records lastFlyDir, which the scripted states reuse to keep drifting. A separate
 * depth state blends scale, tint and sorting layer between foreground and background when the path
 * is blocked. Outside events arrive through public switch handlers and global broadcast methods.
 */
using UnityEngine;
using System.Collections;

public class WitchAi : MonoBehaviour {

	[HideInInspector]
	public bool disableDamage = false;

	[HideInInspector]
	public bool disableOvertake = false;

	public GameObject handLeft;	// name="Hand L L/Destroy L/Destroy L1/Destroy L2"
	public GameObject handRight;// name="Hand R R/Destroy R/Destroy R1/Destroy R2"
	public LayerMask scanBottom;
	public LayerMask scanTop;
	
	public bool debugPauseFlying = false;

	public GameObject valnerelCaughtPrefab;
	
	[HideInInspector]
	public GameObject listener = null;
	
	
	/// <summary>
	/// Top-level behaviour. None is left only through setState, whose first call also seeds the
	/// vertical tracking through initFly.
	/// </summary>
	private enum InternState
	{
		None = 0,
		Fly,
		Shooting,
		AbortingChase,
		Hide,
		GrabValnerel,
		BringValnerelHome,
		BroughtValnerelHome,
	}
	
	private InternState state = InternState.None;
	/// <summary>
	/// Value of time at the last setState, so each state measures its elapsed seconds as time -
	/// stateTime.
	/// </summary>
	private float stateTime = 0.0f;
	
	/// <summary>
	/// Depth mode, kept apart from InternState. GoBackground and GoForeground are 0.45 second
	/// transitions that Update advances into Background or Foreground.
	/// </summary>
	private enum FlyState
	{
		Foreground = 0,
		Background,
		GoBackground,
		GoForeground,
		VeryForeground
	}
	
	private FlyState flyState = FlyState.Foreground;
	private float flyStateTime = 0.0f;
	
	const float maxHeight = 800.0f;
	/// <summary>
	/// Together with height this places the scan origin at pivot y - 75 + 50, that is 25 below the
	/// pivot, with rays reaching height units up and down from there.
	/// </summary>
	const float pivotOffsetY = -75.0f;
	const float height = 100.0f;
	/// <summary>
	/// Accumulated game delta time; the clock for both stateTime and flyStateTime.
	/// </summary>
	float time = 0.0f;	
	public int followHeightReferenceOffset = -30;
	const float scanOffsetX = 50.0f;
	/// <summary>
	/// Start distance from the left camera edge, and also the lead used when fly and
	/// testKillValnerel compare positions against the character.
	/// </summary>
	float offsetX = 80.0f;	

	float minHeight = 0.0f;
	float valnerelDirectY = 0.0f;

	WitchAiScan scanDown;
	WitchAiScan scanUp;
	
	GameObject valnerel;
	ValnerelController valnerelController;
	
	float foregroundScale;
	float backgroundScale;
	
	/// <summary>
	/// Target position; every state writes here and updateSmoothPosition eases the transform toward
	/// it.
	/// </summary>
	Vector2 smoothPosition;
	UnityEngine.Renderer[] meshRenderer;
	SkeletonAnimator skeletonAnimator;
	
	/// <summary>
	/// Character minus witch at Start; getCurrentClosenessFactor measures the current x gap against
	/// this one.
	/// </summary>
	Vector2 startDistanceToValnerel;
	
	Color foregroundColor = new Color(1,1,1);
	Color backgroundColor = new Color(0.7f,0.65f,0.65f);
	
	bool abortChase = false;
	Animator animator;
	int closenessId = Animator.StringToHash("closeness");	
	
	/// <summary>
	/// Last per-frame movement of the transform; frozen during abort and grab so those states keep
	/// moving at the last step.
	/// </summary>
	Vector2 lastFlyDir = new Vector2();
	/// <summary>
	/// Seconds spent unblocked while in Background; reset to zero whenever the scan asks to stay in
	/// the background.
	/// </summary>
	float foregroundFreeTime = 0.0f;
	/// <summary>
	/// Smoothed y of the free point between scanned hits, blended into the fly height by intrusion
	/// weight.
	/// </summary>
	float noCollisionPointY = 0.0f;		
	
	GameObject loadShotObject = null;
	WitchSwitchShot currentShot;
	
	float grabValnerelStartY = 0.0f;
	PPhysics physics;
	
	GameObject valnerelCaught;
	
	GlobalGameOptions gameOptions;
	
	/// <summary>
	/// setupStartPosition must run before smoothPosition and startDistanceToValnerel are captured,
	/// so both use the start x beside the left camera edge. The wide-screen widening of offsetX
	/// comes after placement, so the start uses 80 while later trail and kill checks use 130.
	/// </summary>
	void Start () 
	{
		skeletonAnimator = GetComponent<SkeletonAnimator>();		
		
		gameOptions = GlobalGameOptions.getGlobalGameOptions();
		
		// scale
		foregroundScale = gameOptions.options.WitchScale;
		// For example a WitchScale of 1.0 gives a background scale of 0.8.
		backgroundScale = foregroundScale * 0.8f;
		CSTransform.SetScaleXY(transform, foregroundScale);
		
		valnerel = gameOptions.MainCharacter;
		valnerelController = valnerel.GetComponent<ValnerelController>();
		
		setupStartPosition();
		
		smoothPosition = transform.position;
		animator = GetComponentInChildren<Animator>();
		meshRenderer = gameObject.GetComponentsInChildren<Renderer>(true);
		
		startDistanceToValnerel = valnerel.transform.position - transform.position;
		
		physics = PPhysics.getPPhysics();
		
		// xxx for iphone with hole, the background smoke is clipped, shifting it left by shifting the whole witch left.
		if(MainCamera.IsIPhoneExtraWide)
		{
			offsetX += 50.0f;
		}
	}
	
	/// <summary>
	/// currentShot is replaced even outside Fly, so a switch hit during Shooting changes what shot
	/// fires when the charge ends. Only Fly starts a new charge.
	/// </summary>
	public void onSwitchFire(WitchSwitchShot fire) 
	{
		if(!gameOptions.options.WitchCanFire)
		{
			return;
		}
		
		currentShot = fire;
		if(state == InternState.Fly)
		{
			setState(InternState.Shooting);
		}
	}
	
	/// <summary>
	/// Only Fly to Hide and Hide to Fly react; in any other state the switch is ignored and no
	/// sound plays.
	/// </summary>
	public void onSwitchHide(WitchSwitchHide hide)
	{
		if(state == InternState.Fly && hide.hide)
		{
			setState(InternState.Hide);
			if(hide.hideSound)
			{
				Instantiate(hide.hideSound);
			}
		}
		else if(state == InternState.Hide && !hide.hide)
		{
			setState(InternState.Fly);
			if(hide.showSound)
			{
				Instantiate(hide.showSound);
			}
		}
	}
	
	public void setFly()
	{
		setState(InternState.Fly);
	}
	
	/// <summary>
	/// Waits two end-of-frame yields and restores the Default layer only if the mode is still
	/// Foreground, so a switch back toward the background meanwhile keeps Background2.
	/// </summary>
	IEnumerator pendingFrontLayer()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		if(flyState == FlyState.Foreground)
		{
			setSortingLayer("Default", 0);
		}
	}
	
	/// <summary>
	/// GoForeground changes no layer, so renderers stay on Background2 until Foreground is reached
	/// and pendingFrontLayer runs. VeryForeground snaps scale and tint at once instead of blending.
	/// Each call restarts flyStateTime for the transition timers in Update.
	/// </summary>
	void setFlyState(FlyState s)
	{
		if(s == FlyState.Foreground)
		{
			StartCoroutine(pendingFrontLayer());
		}
		else if(s == FlyState.Background)
		{
			setSortingLayer("Background2", 0);
		}
		else if(s == FlyState.GoBackground)
		{
			setSortingLayer("Background2", 0);
		}
		else if(s == FlyState.VeryForeground)
		{
			CSTransform.SetScaleXY(transform, foregroundScale);
			setMixColor(foregroundColor);
			setSortingLayer("Gui", 0);
		}

		flyStateTime = time;
		flyState = s;
	}
	
	/// <summary>
	/// Entry actions run per target state. The unhide trigger is checked before state is
	/// overwritten, so it fires only on a real Hide to Fly change.
	/// </summary>
	void setState(InternState s)
	{
		if(state == InternState.None)
		{
			initFly();
		}
	
		if(s == InternState.AbortingChase)
		{
			// Target height for the abort, reached slowly because Update uses a y smoothing factor
			// of 0.01 in this state.
			smoothPosition.y = 550.0f;
			GetComponent<Animator>().SetTrigger("abort");
		}
		else if(s == InternState.Shooting)
		{
			loadShot();
		}
		else if(s == InternState.Hide)
		{
			GetComponent<Animator>().SetTrigger("hide");
		}
		else if(s == InternState.GrabValnerel)
		{
			grabValnerelStartY = CSTransform.GetY(transform);
			GetComponent<Animator>().SetTrigger("grab");
		}
		else if(s == InternState.BringValnerelHome)
		{
			setFlyState(FlyState.VeryForeground);
			// Mirrors the horizontal scale to face the other way and jumps to the character's x at
			// y -200. smoothPosition is synced so the easing does not pull her back.
			CSTransform.SetScaleXY(transform, -CSTransform.GetScaleX(transform), CSTransform.GetScaleY(transform));
			CSTransform.SetValues(transform, valnerelController.transform.position.x, -200.0f);
			smoothPosition.x = CSTransform.GetX(transform);
			smoothPosition.y = CSTransform.GetY(transform);
			
			if(valnerelCaughtPrefab)
			{
				valnerelCaught = Instantiate(valnerelCaughtPrefab);
				valnerelCaught.transform.position = transform.position;
			}
		}
		else if(s == InternState.BroughtValnerelHome)
		{
			UtilEngine.BroadcastAll("OnGlobalWitchBroughtValnerelHome", null);
		}
		
		if(state == InternState.Hide && s == InternState.Fly)
		{
			GetComponent<Animator>().SetTrigger("unhide");
		}
		
		stateTime = time;
		state = s;
	}
	
	void Update () 
	{
		float dt = TimeEx.GameDeltaTime;
		
		// default smooth factor
		float xSmoothFactor = 0.5f;
		float ySmoothFactor = 0.03f;
		
		// abortChase is set by OnGlobalValnerelFinishedLevel, but the abort starts only from Fly,
		// so a hide or a charge in progress delays it.
		if(abortChase && state != InternState.AbortingChase && state == InternState.Fly)
		{
			setState(InternState.AbortingChase);
		}
		
		if(state == InternState.Fly)
		{
			fly(dt);	
			testKillValnerel();
		}
		else if(state == InternState.Hide)
		{
			fly(dt);
			testKillValnerel();
		}
		else if(state == InternState.AbortingChase)
		{
			// xxx override forace
			xSmoothFactor = 1.0f;
			ySmoothFactor = 0.01f;
			// never test kill valnerel;
			
			// end of game
			smoothPosition.x += lastFlyDir.x;
		}
		else if(state == InternState.Shooting)
		{
			fly(dt);
			testKillValnerel();
			updateLoadShotPosition();
			
			// The charge lasts 0.8333 seconds, then fires, returns to Fly and removes the charge
			// object.
			if(time - stateTime >= 0.8333f)
			{
				shot();
				setState(InternState.Fly);
				
				if(loadShotObject != null)
				{
					DestroyObject(loadShotObject);
					loadShotObject = null;
				}
			}
		}
		else if(state == InternState.GrabValnerel)
		{
			// Smoothing factors of 1 make the transform follow the target directly. Over 0.8
			// seconds y drops 200 units from grabValnerelStartY with a back-ease-in, for example t
			// = 0.5 at 0.4 seconds; afterwards y keeps falling by the last per-frame step in
			// lastFlyDir.y.
			xSmoothFactor = 1.0f;
			ySmoothFactor = 1.0f;
			
			smoothPosition.x += lastFlyDir.x;
			
			float t = Mathf.Clamp01((time - stateTime) / 0.8f);
			float preY = smoothPosition.y;
			
			if(t < 1.0f)
			{
				smoothPosition.y = grabValnerelStartY - Interpolate2.BackEaseIn(0, 200, t);
				lastFlyDir.y = smoothPosition.y - preY;
			}
			else
			{
				smoothPosition.y += lastFlyDir.y;
			}
			
			// Carrying home starts only once she is below -100 and at least 1.7 seconds have
			// passed.
			if(CSTransform.GetY(transform) < -100.0f && time - stateTime > 1.7f)
			{
				setState(InternState.BringValnerelHome);
			}
		}
		else if(state == InternState.BringValnerelHome)
		{
			xSmoothFactor = 1.0f;
			ySmoothFactor = 1.0f;
			
			float t = Mathf.Clamp01((time - stateTime) / 0.8f);
			
			// Moves left at 430 units per second while y rises from -200 to 350 with a
			// back-ease-out over 0.8 seconds.
			smoothPosition.x -= 430 * dt;
			
			smoothPosition.y = -200 + Interpolate2.BackEaseOut(0, 550, t);
			
			if(valnerelCaught)
			{
				// The caught figure eases each frame toward a point 80 units below her target.
				float x = UtilMath.SmoothValue(CSTransform.GetX(valnerelCaught.transform), smoothPosition.x, 0.5f);
				float y = UtilMath.SmoothValue(CSTransform.GetY(valnerelCaught.transform), smoothPosition.y - 80.0f, 0.5f);
				CSTransform.SetValues(valnerelCaught.transform, x, y);
			}
			
			Camera cam = Camera.main;
			float halfViewWidth = cam.aspect * cam.orthographicSize;
			
			// Done once she is 80 units past the left camera edge.
			if(smoothPosition.x < CSTransform.GetX(cam.transform) - halfViewWidth - 80)
			{
				setState(InternState.BroughtValnerelHome);
			}
		}
		
		// ForegroundState
		if(flyState == FlyState.GoBackground)
		{
			// Scale blends by a cubic ease-out over 0.45 seconds while the tint blends linearly by
			// t; with scales 1.0 and 0.8 she ends at 0.8.
			float t = Mathf.Clamp01((time - flyStateTime) / 0.45f);
			float scaleOffset = Interpolate2.CubicEaseOut(0, 1, t) * (foregroundScale - backgroundScale);
			
			CSTransform.SetScaleXY(transform, foregroundScale - scaleOffset);
			setMixColor(Color.Lerp(foregroundColor, backgroundColor, t));
			
			if(t >= 1.0f)
			{
				setFlyState(FlyState.Background);
			}
		}
		else if(flyState == FlyState.GoForeground)
		{
			float t = Mathf.Clamp01((time - flyStateTime) / 0.45f);
			float scaleOffset = Interpolate2.CubicEaseOut(0, 1, t) * (foregroundScale - backgroundScale);
			
			CSTransform.SetScaleXY(transform, backgroundScale + scaleOffset);
			setMixColor(Color.Lerp(backgroundColor, foregroundColor, t));
			
			if(t >= 1.0f)
			{
				setFlyState(FlyState.Foreground);
			}
		}		
		
		// update smooth position
		if(dt > 0.0f)
		{
			updateSmoothPosition(xSmoothFactor, ySmoothFactor);
		}

		animator.SetFloat(closenessId, getCurrentClosenessFactor());
		
		time += dt;
	}

	/// <summary>
	/// Eases each axis toward smoothPosition with its factor. debugPauseFlying freezes the
	/// transform while the target keeps moving. lastFlyDir is measured from the position before the
	/// move.
	/// </summary>
	void updateSmoothPosition(float xSmooth, float ySmooth) 
	{	
		float lastX = CSTransform.GetX(transform);
		float lastY = CSTransform.GetY(transform);
		
		float x = UtilMath.SmoothValue(CSTransform.GetX(transform), smoothPosition.x, xSmooth);
		float y = UtilMath.SmoothValue(CSTransform.GetY(transform), smoothPosition.y, ySmooth);
		
		if(!debugPauseFlying)
		{
			CSTransform.SetValues(transform, x, y);
		}
		
		// Abort and grab keep their frozen step so they keep drifting at a constant rate.
		if(state != InternState.AbortingChase && state != InternState.GrabValnerel)
		{
			lastFlyDir.x = x - lastX;
			lastFlyDir.y = y - lastY;
		}
	}
	
	/// <summary>
	/// Closeness is 1 minus the current x gap over the start gap, with the gap capped at the start
	/// gap. For a start gap of 400 and a current gap of 100 it gives 0.75. A gap of zero or below
	/// gives 1.
	/// </summary>
	float getCurrentClosenessFactor()
	{
		float closeness = 0.0f;
		
		Vector2 deltaToValnerel = valnerel.transform.position - transform.position;
		deltaToValnerel.x = Mathf.Min(deltaToValnerel.x, startDistanceToValnerel.x);
		deltaToValnerel.y = Mathf.Min(-deltaToValnerel.y, -startDistanceToValnerel.y);
		
		closeness = Mathf.Clamp01(1.0f - (deltaToValnerel.x / startDistanceToValnerel.x) );
		
		return closeness;
	}
	
	Vector2 generateShotPosition()
	{
		if(handLeft != null && handRight != null)
		{
			Vector2 pLeft = handLeft.transform.position;
			Vector2 pRight = handRight.transform.position;
			
			// 80% of the way from left hand to right hand, 10 units lower; hands at (0,0) and
			// (100,20) give (80,6).
			Vector2 shotPosition = pLeft + (pRight - pLeft) * 0.8f + new Vector2(0, -10);
			
			return shotPosition;
		}
		else
		{
			Vector2 shotPosition = new Vector2(transform.position.x + 70, transform.position.y - 30);		
			return shotPosition;
		}
	}
	
	/// <summary>
	/// Without a charge prefab it returns before the trigger and sounds, yet Shooting still fires
	/// after its delay.
	/// </summary>
	void loadShot()
	{
		if(currentShot.projectileLoad == null)
		{
			return;
		}
		
		animator.SetTrigger("shot");
		loadShotObject = Instantiate(currentShot.projectileLoad) as GameObject;
		
		updateLoadShotPosition();
		
		if(currentShot.shotSound)
		{
			Instantiate(currentShot.shotSound);
		}
		
		if(currentShot.chargeSound)
		{
			Instantiate(currentShot.chargeSound);
		}
	}
	
	void updateLoadShotPosition()
	{
		if(loadShotObject == null)
		{
			return;
		}
	
		if(handLeft != null && handRight != null)
		{
			Vector2 pLeft = handLeft.transform.position;
			Vector2 pRight = handRight.transform.position;
			
			Vector2 shotPosition = pLeft + (pRight - pLeft) * 0.8f + new Vector2(0, -10);
			
			loadShotObject.transform.position = shotPosition;
		}
		else
		{
			CSTransform.SetValues(loadShotObject.transform, CSTransform.GetX(transform), CSTransform.GetY(transform));
		}
	}
	
	/// <summary>
	/// Aims at the character, then turns the angle counterclockwise in proportion to its distance
	/// from horizontal. An angle of 0 stays 0, 45 becomes 62.5 and -90 becomes -55. With equal min
	/// and max speed and zero jitter, every projectile gets the same angle and speed.
	/// </summary>
	void shot() 
	{
		float halfAngleSpread = 35.0f;
		int projectileCount = 1;	
		
		float angleJitter = 0.0f;
		float minShotSpeed = currentShot.shootSpeed * gameOptions.options.WitchShotSpeedFactor;
		float maxShotSpeed = currentShot.shootSpeed * gameOptions.options.WitchShotSpeedFactor;
		
		Vector2 shotPosition = generateShotPosition();
	
		Vector2 dir = (Vector2)valnerel.transform.position - shotPosition;
		float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
		
		// at 90 deg add 35deg
		angle += halfAngleSpread * Mathf.Clamp01(Mathf.Abs(angle) / 90.0f);

		if(currentShot && currentShot.projectile)
		{
			for(int i = 0; i < projectileCount; ++i)
			{
				GameObject projectileObj = GameObject.Instantiate(currentShot.projectile) as GameObject;
				
				if(projectileObj != null)
				{
					projectileObj.transform.position = new Vector3(shotPosition.x, shotPosition.y, 
					                                               transform.position.z);
					
					WitchFireball witchFireball = projectileObj.GetComponent<WitchFireball>();
					
					if(witchFireball != null)
					{
						witchFireball.shotAngle = angle + Random.Range(-angleJitter, angleJitter);
						witchFireball.shotSpeed = Random.Range(minShotSpeed, maxShotSpeed);
						if(disableDamage)
						{
							witchFireball.damage = 0;
						}
						// The listener is told once for each spawned projectile that carries a
						// WitchFireball.
						if(listener)
						{
							listener.SendMessage("onFireballShot", SendMessageOptions.DontRequireReceiver);
						}
						
						witchFireball.listener = listener;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// The kill line is 70% of offsetX ahead of the pivot, cut to 80% of that in the background.
	/// With offsetX 80 this gives 56, or 44.8 in the background. Passing the character's x sets its
	/// life to 0 unless overtaking is disabled.
	/// </summary>
	void testKillValnerel()
	{
		float killOffsetX = offsetX * 0.7f;
		
		// background z is harder to hit
		if(flyState == FlyState.Background || flyState == FlyState.GoBackground)
		{
			killOffsetX *= 0.8f;
		}
		
		UtilDraw.drawLine(new Vector2(transform.position.x + killOffsetX, transform.position.y), new Vector2(transform.position.x + killOffsetX, transform.position.y + 100), Color.red);
		
		// testing x from front/back model point
		if(transform.position.x + killOffsetX > valnerel.transform.position.x && !disableOvertake)
		{
			// kill Valnerel;
			valnerelController.life = 0;
		}
	}
	
	/// <summary>
	/// Sets both the transform and the target so easing does not pull her back.
	/// </summary>
	public void setFlyPositionX(float newX)
	{
		CSTransform.SetX(transform, newX);
		smoothPosition.x = newX;
	}
	
	/// <summary>
	/// Walks right in 10-unit steps before snapping to newX; from 0 to 35 it takes three steps to
	/// 30, then jumps to 35. A target to the left gives a negative count, so it snaps at once.
	/// </summary>
	public void debugSetFlyPositionX(float newX)
	{
		float stepX = 10.0f;
		
		float steps = Mathf.FloorToInt((newX - CSTransform.GetX(transform)) / stepX);
		
		for(int i = 0; i < steps; ++i)
		{
			CSTransform.SetX(transform, CSTransform.GetX(transform) + stepX);
			smoothPosition.x = CSTransform.GetX(transform);
		}
		
		CSTransform.SetX(transform, newX);
		smoothPosition.x = newX;
	}
	
	/// <summary>
	/// The base speed is dt times the run speed. If the trailing point (x - offsetX) lags further
	/// than trailDistance behind the camera center, speed is raised by half. Otherwise it is cut by
	/// up to 25% as that point nears the character; halfway gives nearness 0.5 and 87.5% speed.
	/// </summary>
	void fly(float _dt) 
	{
		// delta multiplier
		float speed = _dt * gameOptions.options.ValnerelRunSpeed;
		
		Camera cam = Camera.main;
		float camWidth = cam.aspect * cam.orthographicSize * 2;
		float trailDistance = camWidth * gameOptions.options.WitchScreenDistanceToValnerel;
		
		// left of screen
		if(smoothPosition.x - offsetX < CSTransform.GetX(cam.transform) - trailDistance)
		{
			speed += (speed * 0.5f);
		}
		else
		{
			float nearness = 1.0f - (Mathf.Clamp01((CSTransform.GetX(valnerelController.transform) - (smoothPosition.x - offsetX)) / (trailDistance)));
			speed -= (speed * nearness * 0.25f);
		}
		
		// height smooth has been done by the camera.
		smoothPosition.x = smoothPosition.x + speed;
		
		// rewritten collision
		flyYWithCollision(_dt);
		
		// With overtaking disabled the target is held 30 units behind the character, and the
		// listener is told on every frame that clamps.
		if(disableOvertake && smoothPosition.x > CSTransform.GetX(valnerel.transform) - 30.0f)
		{
			smoothPosition.x = CSTransform.GetX(valnerel.transform) - 30.0f;
			
			if(listener)
			{
				listener.SendMessage("onTryOvertakeValnerel", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	/// <summary>
	/// Casts one ray up or down. For each hit, intrusion is the ray length minus the distance to
	/// the hit, and the largest one is kept. For a length of 100 and a hit 30 away this is 70, a
	/// factor of 0.7. A hit exactly at full length adds nothing and does not count as a hit.
	/// </summary>
	bool checkIntrusion(ref WitchAiScan scan, float x, float y, bool up, float scanDepths, LayerMask layer)
	{
		RaycastHit2D[] hits = Physics2D.RaycastAll(new Vector2(x, y), new Vector2(0, up ? 1 : -1), scanDepths, layer.value);
		
		scan.deltaY = 0.0f;
		
		bool hit = false;

		scan.intrusionFactor = 0.0f; // play it safe
		scan.refHitPoint = 0.0f;
		
		foreach(RaycastHit2D rayHit in hits)
		{
			if(rayHit.transform == null)
			{
				continue;
			}
			
			float scanToAdd = up ? (scanDepths - (rayHit.point.y - y)) : (scanDepths - (y - rayHit.point.y));
			
			if(scanToAdd > scan.deltaY)
			{
				scan.deltaY = scanToAdd;
				scan.refHitPoint = rayHit.point.y;
				
				hit = true;
			}
			
			UtilDraw.drawCross(new Vector3(x, rayHit.point.y), Color.red, 3.0f);
		}
		
		if(scan.deltaY > 0.0f)
		{
			scan.intrusionFactor = scan.deltaY / scanDepths;
		}
		
		if(hit)
		{
			UtilDraw.drawCross(new Vector3(x, scan.refHitPoint), Color.red, 10.0f);
		} 

		return hit;
	}	
	
	void initFly()
	{
		valnerelDirectY = transform.position.y;
		noCollisionPointY = transform.position.y;
	}
	
	/// <summary>
	/// valnerelDirectY eases toward the character's y plus followHeightReferenceOffset. Scans run
	/// up and down from centerY, 50 units ahead. Blocked scans move noCollisionPointY away from the
	/// hit, and the result is blended in by intrusion weight, but only in Foreground or
	/// GoForeground. In the background she follows the character's height directly.
	/// </summary>
	void flyYWithCollision(float _dt)
	{
		valnerelDirectY = UtilMath.SmoothValue(valnerelDirectY, CSTransform.GetY(valnerel.transform) + followHeightReferenceOffset, 0.1f);
		
		float flyY = valnerelDirectY;
		
		float centerY = transform.position.y + pivotOffsetY + height * 0.5f;
		
		float intrusionWeight = 0.0f;
		float smooth = 0.3f;
		
		{
			bool hitBottom = checkIntrusion(ref scanDown, transform.position.x + scanOffsetX, centerY, false, height, scanBottom);
			bool hitTop = checkIntrusion(ref scanUp, transform.position.x + scanOffsetX, centerY, true, height, scanTop);
			
			bool stayInBackground = false;
			
			// check first, because every rayhit has an intrusion > 0
			if(hitTop && hitBottom)
			{
				if(scanDown.intrusionFactor > 0.6f && scanUp.intrusionFactor > 0.6f)
				{
					UtilDraw.drawCross(new Vector3(transform.position.x - 80.0f, centerY), new Color(1, 1, 0, 1), 40.0f);	// debug column
					stayInBackground = true;
				}
				
				// For example with centerY 0, a bottom factor of 0.7 gives 70 and a top factor of
				// 0.4 gives -40, so the target is their midpoint, 15.
				float longBottom = centerY + scanDown.intrusionFactor * height;
				float shortTop = centerY - scanUp.intrusionFactor * height;
				
				if(shortTop > longBottom) // swap
				{
					float temp = longBottom;
					longBottom = shortTop;
					shortTop = temp;
				}
				
				noCollisionPointY = UtilMath.SmoothValue(noCollisionPointY, shortTop + (longBottom - shortTop) * 0.5f, smooth);
				
				intrusionWeight = scanDown.intrusionFactor * 0.5f + scanUp.intrusionFactor * 0.5f;
			}
			else if(hitBottom)
			{
				noCollisionPointY = UtilMath.SmoothValue(noCollisionPointY, centerY + scanDown.intrusionFactor * height, smooth);
				intrusionWeight = scanDown.intrusionFactor;
				
				
				if(scanDown.intrusionFactor > 0.6f)
				{
					stayInBackground = true;
				}
			}
			else if(hitTop)
			{
				noCollisionPointY = UtilMath.SmoothValue(noCollisionPointY, centerY - scanUp.intrusionFactor * height, smooth);
				intrusionWeight = scanUp.intrusionFactor;
				
				if(scanUp.intrusionFactor > 0.6f)
				{
					stayInBackground = true;
				}
			}
			else
			{
				noCollisionPointY = UtilMath.SmoothValue(noCollisionPointY, transform.position.y, smooth);
			}
			
			if(stayInBackground)
			{
				if(flyState == FlyState.Foreground)
				{
					setFlyState(FlyState.GoBackground);
				}
									
				foregroundFreeTime = 0.0f;
			}
			else if(flyState == FlyState.Background && time - flyStateTime > 1.0f)
			{
				foregroundFreeTime += _dt;
				
				if(foregroundFreeTime > 1.0f)
				{
					setFlyState(FlyState.GoForeground);
				}
			}
			
			if(flyState == FlyState.GoForeground || flyState == FlyState.Foreground)
			{
				if(hitBottom || hitTop)
				{
					flyY = valnerelDirectY * (1.0f - intrusionWeight) + noCollisionPointY * intrusionWeight;
				}
			}
		}
		
		if(debugPauseFlying)
		{
			UtilDraw.drawCircle(transform.position.x, smoothPosition.y, 5.0f, Color.magenta);
		}
		UtilDraw.drawCircle(transform.position.x, noCollisionPointY, 6.0f, Color.cyan);
		UtilDraw.drawCircle(transform.position.x, valnerelDirectY, 10.0f, Color.yellow);
		
		// Converts the reference height back to pivot height, 75 units above it.
		smoothPosition.y = flyY - pivotOffsetY;
	}
	
	float getFlyHeight()
	{
		Camera cam = Camera.main;

		// fly height is a factor of the cam y
		float camPosY = CSTransform.GetY(cam.transform);
		return camPosY + MainCamera.referenceOrhtographicSize - 80;
	}
	
	/// <summary>
	/// Places her offsetX units right of the left camera edge.
	/// </summary>
	void setupStartPosition()
	{
		Camera cam = Camera.main;
		float halfViewWidth = cam.aspect * cam.orthographicSize;

		CSTransform.SetX(transform, CSTransform.GetX(cam.transform) - halfViewWidth + offsetX);
	}

	/// <summary>
	/// Tints through the skeleton's color channels.
	/// </summary>
	public void setMixColor(Color c)
	{
		if(meshRenderer == null)
			return;
		
		if(skeletonAnimator != null)
		{
			skeletonAnimator.skeleton.r = c.r;
			skeletonAnimator.skeleton.g = c.g;
			skeletonAnimator.skeleton.b = c.b;
			skeletonAnimator.skeleton.a = c.a;
		}
	}
	
	void setSortingLayer(string name)
	{
		if(meshRenderer == null)
			return;
		
		for(int i = 0; i < meshRenderer.Length; i++ )
		{
			Renderer r = meshRenderer[i];
			r.sortingLayerName = name;
		}
	}
	
	void setSortingLayer(string name, int index)
	{
		if(meshRenderer == null)
			return;
		
		for(int i = 0; i < meshRenderer.Length; i++ )
		{
			Renderer r = meshRenderer[i];
			r.sortingLayerName = name;
			r.sortingOrder = index;
		}
	}
	
	/// <summary>
	/// Starts the grab and moves to the background unless she is already there or heading there.
	/// </summary>
	public void OnGlobalValnerelDied() 
	{
		setState(InternState.GrabValnerel);
	
		if(flyState != FlyState.Background && flyState != FlyState.GoBackground)
		{
			setFlyState(FlyState.GoBackground);
		}
	}
	
	/// <summary>
	/// Only sets the flag; Update starts the abort once she is in Fly.
	/// </summary>
	public void OnGlobalValnerelFinishedLevel()
	{
		abortChase = true;
	}	
	
	/// <summary>
	/// A first setState from None also seeds the height tracking with the current y.
	/// </summary>
	public void OnGlobalLevelPhysicsStarts()
	{
		setState(InternState.Fly);
	}
}
