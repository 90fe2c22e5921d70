/*
 * Runs the player character: each Update advances the active power-ups, and every power-up gets
 * this controller as its visitor so the matching visitPowerUp overload can set run speed, scale or
 * a jump on the PPhysicController. Update also ends one-frame speed and platform adjustments,
 * regains magic, blinks while hit protection runs, switches the run, fall and trapped animations,
 * plays stuck sounds, applies the "when slow" options and drives the ground particles. Zero life,
 * an abyss or a slow stop (when that option is on) all lead to gameOver, which the isGameOver flag
 * lets run only once. Awake must run before anything sets life, because the life setter reads
 * gameOptions.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

[RequireComponent(typeof(PPhysicController))]
[RequireComponent(typeof(PPhysicBody))]
[RequireComponent(typeof(Animator))]

public class ValnerelController : MonoBehaviour, IPPhysicNotifyer, IPowerUpVisitor
{
	/// <summary>
	/// Two-step fade for adjustments that callers renew each frame. A setter marks FullEnabled, and
	/// each Update steps the value down. The adjustment is undone only on the step from RestEnabled
	/// to None, so it lasts until one whole Update passes without a renewal.
	/// </summary>
	enum EffectState
	{
		None = 0,
		FullEnabled,
		RestEnabled,
	};

	/// <summary>
	/// Set just before gameOver is called. Abyss plays the abyss sound and skips spawning the dead
	/// body. The other values are only stored.
	/// </summary>
	enum DieReason
	{
		None = 0,
		Abyss,
		Damage,
		Slow,
	};
	
	//-----------------------------------------
	public float valnerelDeadScreamSuspend = 0.1f;
	
	public enum ValnerelStuckBehavior {
		Stop,
		TryRun,
		BounceBack,
	};
		
	/// <summary>
	/// Starts full; the magic setter clamps it to the range 0 to 100.
	/// </summary>
	private float _magic = 100;

	/// <summary>
	/// When false, Update skips the per-second magic regain.
	/// </summary>
	[HideInInspector]public bool valnerelCanRecoverMagic = true;
	[Range(1, 1000)]
	public LayerMask magicPathLayerMask;
	//-----------------------------------------
	public GameObject soundEffectDestoryPath;
	public GameObject soundEffectValnerelDied;
	public GameObject soundEffectValnerelDiedScream;
	public GameObject soundEffectValnerelDieAbyss;
	public GameObject soundEffectValnerelJump;
	public GameObject deadValnerel;
	public GameObject soundEffectValnerelGround;
	public GameObject soundEffectValnerelStuck;
	//-----------------------------------------
	[HideInInspector]public int score = 0;

	private float currentRunSpeed;
	private int _life;
	private ParticleSystem fireParticles;

	/// <summary>
	/// Power-ups in the order they were added. Update drives them and removes each one once it is
	/// done, and getActivePowerUp reports the last one.
	/// </summary>
	private List<BasePowerUp> activeEffects = new List<BasePowerUp>();
	/// <summary>
	/// Reused hit buffer for the circle cast, so at most 5 magic-path pieces are handled per call.
	/// </summary>
	private RaycastHit2D[] tempCastHits = new RaycastHit2D[5];
	/// <summary>
	/// Unscaled time of the last landing effect. Starting at -1 makes the first landing pass the
	/// 0.1 s gap check.
	/// </summary>
	private float hitGroundTimer = -1;
	/// <summary>
	/// Set by gameOver or by the stop-logic broadcast; blocks a second gameOver and the stuck
	/// sound.
	/// </summary>
	private bool isGameOver;
	private DieReason dieReason;
	private GlobalGameOptions gameOptions;	
	private EffectState speedAdjustEffect = EffectState.None;
	private EffectState platformState = EffectState.None;
	/// <summary>
	/// Seconds in the air. The fall animation starts only after 0.2 s, so short hops keep the run
	/// animation.
	/// </summary>
	private float timeSinceValnerelNotGrounded = 0;
	private ParticleSystem stompParticle;
	private ParticleSystem stompMagicParticle;
	private ParticleSystem grassParticle;
	private ParticleSystem magicParticle;
	private float lastGrassGroundTime;
	private float lastMagicGroundTime;
	/// <summary>
	/// Seconds left in which the life setter refuses any lower value; the sprite blinks while it is
	/// positive.
	/// </summary>
	private float protectionTimer;
	/// <summary>
	/// Horizontal move of the last frame while grounded and 0 in the air; read by
	/// jumpAsInOptionDefinedFromGround.
	/// </summary>
	private float groundMoveDeltaX;
	/// <summary>
	/// X position where the stuck sound last played; the next one needs the character to be more
	/// than 100 units further right.
	/// </summary>
	private float lastStuckSoundX;
	private float stuckSoundTime;
	/// <summary>
	/// True only after gameOver. It separates a real death from game logic stopped by a broadcast
	/// alone.
	/// </summary>
	private bool valnerelIsDead;
	
	//-----------------------------------
	[HideInInspector]public int life
	{
		get { return _life; }
		// While protection runs, any value below the current life is dropped. Otherwise the value
		// is clamped to 0..valnerelHitpoints, and every accepted value above zero restarts
		// protection, heals included. Example with 3 hitpoints: setting 2 gives 2 and restarts
		// protection, and setting 1 during that time is ignored.
		set 
		{
			if(protectionTimer > 0) {
				if(value < _life) {
					// do not accept damage during protection time!
					return;
				}
			}
			_life = Mathf.Clamp(value, 0, gameOptions.valnerelHitpoints); 
			if(_life > 0) {
				protectionTimer = gameOptions.valnerelHitProtectionTime;
			}
		}
	}
	//-----------------------------------
	[HideInInspector]public float magic
	{
		get { return _magic; }
		set { _magic = Mathf.Clamp(value, 0, 100); }
	}
	//-----------------------------------
	public float getLowestPowerUpProgress()
	{
		float lowestProgress = 1.0f;
		for(int i=0 ; i<activeEffects.Count ; i++) {
			float curr = activeEffects[i].getProgress();
			if(curr > 0 && curr < lowestProgress) {
				lowestProgress = curr;
			}
		}
		return lowestProgress;
	}
	//-----------------------------------
	public BasePowerUp getActivePowerUp()
	{
		// Most recently added effect, or null when the list is empty.
		return (activeEffects.Count > 0) ? activeEffects[activeEffects.Count-1] : null;
	}
	//-----------------------------------
	private void Awake()
	{
		gameOptions = GlobalGameOptions.getGlobalGameOptions();
		CSTransform.SetScaleXY(transform, gameOptions.options.ValnerelScale);
	}
	//-----------------------------------
	void Start () 
	{
		physicController = GetComponent<PPhysicController>();
		physicBody = GetComponent<PPhysicBody>();
		animator = GetComponent<Animator>();
		
		currentRunSpeed = gameOptions.options.ValnerelRunSpeed;
		physicController.targetSpeed = gameOptions.options.ValnerelRunSpeed;
		physicBody.climbSteps = gameOptions.options.ValnerelTryClimb;
		physicController.stopDetectionSmoothness = gameOptions.options.ValnerelStopDetectionSmoothness;
		
		// Sets the field directly, bypassing the setter, so no hit protection starts at spawn.
		_life = gameOptions.valnerelHitpoints;
		
		// Optional child particle systems; any that is missing stays null and its effect is
		// skipped.
		GameObject o = UtilEngine.findChild(gameObject, "stompParticle");
		if(o != null) {
			stompParticle = o.GetComponent<ParticleSystem>();
		}
		o = UtilEngine.findChild(gameObject, "grassParticle");
		if(o != null) {
			grassParticle = o.GetComponent<ParticleSystem>();
		}
		o = UtilEngine.findChild(gameObject, "magicParticle");
		if(o != null) {
			magicParticle = o.GetComponent<ParticleSystem>();
		}
		o = UtilEngine.findChild(gameObject, "stompMagicParticle");
		if(o != null) {
			stompMagicParticle = o.GetComponent<ParticleSystem>();
		}
		
		// The hashes are static and shared by all instances. Update compares them with the current
		// animator state's short name hash.
		animHashValnerelRun = Animator.StringToHash("valnerel_run");
		animHashValnerelFall = Animator.StringToHash("valnerel_fall");
		animHashValnerelTrapped = Animator.StringToHash("valnerel_hangs");
	}
	//-----------------------------------
	void Update () 
	{
		float dt = TimeEx.GameDeltaTime;
		// Reset to the base speed before the effects run, so the speed and resize visitors always
		// start from the base value.
		currentRunSpeed = gameOptions.options.ValnerelRunSpeed;
		
		// The index grows only when the effect stays, because RemoveAt moves the next effect into
		// slot i. isDone is checked after the visit, so the visitor sees the final frame and can
		// restore speed and scale.
		for(int i=0 ; i<activeEffects.Count ; ) {
			// an effect may be removed while updated!
			BasePowerUp effect = activeEffects[i];
			effect.updateEffect(dt);
			effect.performVisit(this);
			if(effect.isDone()) {
				if(effect.vaniashSoundEffect != null) {
					Instantiate(effect.vaniashSoundEffect);
				}
				activeEffects.RemoveAt(i);
			}
			else {
				i++;
			}
		}
		
		// fading out of effects!
		if(speedAdjustEffect == EffectState.FullEnabled) {
			// After a setter call, this Update lowers the state to RestEnabled. The next Update
			// without a new call reaches None and puts the target speed back to currentRunSpeed.
			speedAdjustEffect = EffectState.RestEnabled;
		}
		else if(speedAdjustEffect == EffectState.RestEnabled) {
			speedAdjustEffect = EffectState.None;
			physicController.targetSpeed = currentRunSpeed;
		}
		if(platformState == EffectState.FullEnabled) {
			// Same two-step fade; the platform movement vector returns to zero one Update after
			// the last setPlatformMovement call.
			platformState = EffectState.RestEnabled;
		}
		else if(platformState == EffectState.RestEnabled) {
			platformState = EffectState.None;
			physicController.platformVec = new Vector2(0, 0);
		}
		
		if(valnerelCanRecoverMagic) {
			// The regain is a per-second rate times the frame time; the setter caps the result at
			// 100.
			magic += gameOptions.options.MagicRecoverPerSecond * dt;
		}
		if(magic >= 100) {
			magic = 100;
		}
		
		if(protectionTimer > 0) {
			protectionTimer -= dt;
			if(protectionTimer <= 0) {
				// end
				Color color = Color.white;
				// Protection is over, so the sprite goes back to opaque white.
				setColor(ref color);
			}
			else {
				// A sine wave at 10 cycles per second of remaining protection, mapped to 0..1, so
				// alpha swings between 0.4 and 0.9. Example: a timer of 0.025 gives sin(0.5π) = 1,
				// blink 1, alpha 0.9.
				float blink = (Mathf.Sin(protectionTimer * Mathf.PI*2 * 10.0f)+1.0f) * 0.5f;
				Color color = new Color(1.0f, 1.0f, 1.0f, 0.4f + blink * 0.5f);
				setColor(ref color);
			}
		}
				
		
		if(life <= 0) {
			// With the life cheat on, zero life never ends the game.
			if(!isGameOver && !gameOptions.levelCore.isLifeCheat()) {
				dieReason = DieReason.Damage;
				gameOver();
			}
		}
		
		if(!physicBody.grounded) {
			timeSinceValnerelNotGrounded += dt;
		}
		else {
			timeSinceValnerelNotGrounded = 0;
		}
		
		
		if(timeSinceValnerelNotGrounded > 0.2f) {
			// Only the run state switches to fall; other states keep their animation.
			if(animator.GetCurrentAnimatorStateInfo(0).shortNameHash == animHashValnerelRun) {
				animator.SetTrigger("fall");
			}			
		}
		
		// Stuck means the physic controller reports the character as slow.
		bool stuck = physicController.isSlow();
		if(gameOptions.options.ValnerelStopRunningWhenSlow) {
			// The trapped animation is shown while stuck, and the run animation returns once the
			// character moves again.
			if(animator.GetCurrentAnimatorStateInfo(0).shortNameHash == animHashValnerelTrapped && !stuck) {
				animator.SetTrigger("run");
			}
			if(stuck) {
				if(animator.GetCurrentAnimatorStateInfo(0).shortNameHash == animHashValnerelRun) {
					animator.SetTrigger("trapped");
				}

			}
		}
		
		if(!isGameOver && gameOptions.options.ValnerelSoundStuckOhNo) {
			if(stuck) {
				// Stuck time adds up, and the sound plays after more than 0.4 s if x has moved
				// over 100 past the last sound's x. When free, the counter drains at twice that
				// rate. Example: 0.3 s stuck, then 0.15 s free, brings it back to 0.
				stuckSoundTime += dt;
				if(stuckSoundTime > 0.4 && CSTransform.GetX(transform) > lastStuckSoundX + 100.0f) {
					lastStuckSoundX = CSTransform.GetX(transform);
					if( soundEffectValnerelStuck) {
						Instantiate(soundEffectValnerelStuck);
					}
					stuckSoundTime = 0;
				}
			}
			else {
				stuckSoundTime -= dt*2.0f;
				if(stuckSoundTime < 0) {
					stuckSoundTime = 0;
				}
			}
		}
		
		// Game logic was stopped by a broadcast without this character dying. While stuck, it then
		// loses all collisions and is pushed up and to the right with power 1000.
		if(!valnerelIsDead && isGameOver) {
			if(stuck) {
				GetComponent<PPhysicBody>().collisionMask = 0;
				physicController.push(1000, new Vector2(0.5f, 1.0f));
			}
		}
	
		if(gameOptions.options.ValnerelDiesWhenSlow) {
			if(stuck && !isGameOver) {
				dieReason = DieReason.Slow;
				gameOver();
			}
		}
		if(gameOptions.options.ValnerelJumpsWhenSlow) {
			if(stuck && !isGameOver) {
				// While stuck, a push happens every frame. Its power is the length of the option
				// vector, and the vector itself is passed as the direction.
				float pwr = gameOptions.options.ValnerelJumpsDirectionAndPower.magnitude;
				physicController.push(pwr, gameOptions.options.ValnerelJumpsDirectionAndPower);
			}
		}
		
		if(physicBody.grounded)
		{
			// Landing is when the character is grounded, not stuck and still in the fall state.
			// Grass and magic checks use the physic body's last hit colliders for directions 2, 1
			// and 3.
			if(!stuck)
			{
				if(animator.GetCurrentAnimatorStateInfo(0).shortNameHash == animHashValnerelFall) {
					animator.SetTrigger("run");
					bool onMagicGround = isOnMagicGround(2) || isOnMagicGround(1) || isOnMagicGround(3);
					if(soundEffectValnerelGround != null) {
						
						// Landing particles and sound happen at most once per 0.1 s of unscaled
						// time, and only when a landing sound is assigned.
						if(Time.unscaledTime - hitGroundTimer > 0.1f) {
							if(onMagicGround) {
								if(stompMagicParticle != null) {
									stompMagicParticle.Play();
								}
							}
							else {
								if(stompParticle != null) {
									stompParticle.Play();
								}
							}
							Instantiate(soundEffectValnerelGround);
							hitGroundTimer = Time.unscaledTime;
						}
					}
				}
			}
		}
		
		if(physicBody.grounded) {
			groundMoveDeltaX = physicController.lastDeltaX;
		}
		else {
			groundMoveDeltaX = 0;
		}
		
		if(grassParticle != null) {
			// Grass particles run while any of the three colliders counts as grassy.
			handleGroundParticles(
				grassParticle, 
				ref lastGrassGroundTime,
				isOnGrassyGround(2) || isOnGrassyGround(1) || isOnGrassyGround(3),
				dt);
		}
		if(magicParticle != null) {
			handleGroundParticles(
				magicParticle, 
				ref lastMagicGroundTime,
				isOnMagicGround(2) || isOnMagicGround(1) || isOnMagicGround(3),
				dt);
		}
	}
	//-----------------------------------
	private void DestroyMagicPathsAroundValnerel()
	{
		// A cast with radius 20 and zero distance acts as an overlap test at the character. Each
		// path piece found asks the MagicWand object to destroy its line and plays one sound.
		int hitCount = Physics2D.CircleCastNonAlloc(transform.position, 20.0f, new Vector2(1.0f, 0.0f), tempCastHits, 0.0f, magicPathLayerMask);
		
		if(hitCount > 0) {
			GameObject go = GameObject.Find("MagicWand");
			if(go != null) {
				MagicWand magicWand = go.GetComponent<MagicWand>();
				if(magicWand != null) {
					for(int i=0 ; i<hitCount; i++) {
						magicWand.destroyLineWithElement(tempCastHits[i].collider.gameObject);
						if(soundEffectDestoryPath != null) {
							Instantiate(soundEffectDestoryPath);
						}
					}
				}
			}
		}
	}

	//------------------------------------
	public void jumpAsInOptionDefinedFromGround(float _dt) {
		// Works only on the ground and with a frame time that is not near zero, because that time
		// is a divisor below. The power is the option vector's length and the direction is that
		// vector normalized.
		if(!physicBody.grounded || _dt < 0.00001f) {
			return ;
		}	
		float pwr = gameOptions.options.ValnerelJumpsDirectionAndPower.magnitude;
		Vector2 dir = gameOptions.options.ValnerelJumpsDirectionAndPower.normalized;
		if(gameOptions.options.ValnerelAutoJumpXDirection)	{
			// The direction's x becomes the real grounded move divided by the move expected at run
			// speed. Example: speed 200 and dt 0.02 expect 4 units; a move of 2 gives x = 0.5. The
			// direction is not normalized again.
			dir.x = groundMoveDeltaX / (currentRunSpeed * _dt);
		}	
		physicController.push(pwr, dir);
	}

	//------------------------------------
	private void setColor(ref Color color)
	{
		// Reads the SpriteRenderer on every call.
		GetComponent<SpriteRenderer>().color = color;
	}
	//---------------------------
	private void handleGroundParticles(ParticleSystem system, ref float time, bool particlesActive, float _dt)
	{
		// Emission turns on at once. It turns off only after more than 0.1 s without ground
		// contact; the caller keeps one timer per particle system, passed by ref.
		if(particlesActive) {
			if(!system.enableEmission) { system.enableEmission = true; }
			time = 0;
		}
		else {
			time = time + _dt;
			if(time > 0.1f && system.enableEmission) {
				system.enableEmission = false;
			}
		}	
	}
	//---------------------------
	private bool isOnGrassyGround(int direction)
	{
		Collider2D collider = physicBody.getLastHitCollider(direction);
		if(collider != null && collider.gameObject != null) {
			// The grassy_ground tag or any Ferr2DT_PathTerrain counts as grass.
			if(collider.CompareTag("grassy_ground") || 
				collider.gameObject.GetComponent<Ferr2DT_PathTerrain>() != null) {
				return true;
			}
		}
		return false;
	}	
	//---------------------------
	private bool isOnMagicGround(int direction)
	{
		Collider2D collider = physicBody.getLastHitCollider(direction);
		if(collider != null && collider.gameObject != null) {
			if(collider.CompareTag("MagicWay")) {
				return true;
			}
		}
		return false;
	}	

	//-----------------------------------
	public void visitPowerUp(PowerUpFrogJump effect)
	{
		BasePowerUp.PhaseData phaseData;
		effect.getPhaseData(out phaseData);
		// Every phase sets an animation trigger: fall while starting and during the jump power-up,
		// run while it ends.
		switch(phaseData.phase) {
		case BasePowerUp.EffectPhase.Initing:
			animator.SetTrigger("fall");
			break;
		case BasePowerUp.EffectPhase.Within:
			animator.SetTrigger("fall");
			break;
		case BasePowerUp.EffectPhase.Exiting:
			animator.SetTrigger("run");
			break;
		}
		
		// Pushes only when grounded and not already pushed, so each ground contact gives a single
		// jump with strength 250 times jumpPower.
		if(!physicController.isPushed() && physicBody.grounded) {
			// apply jump power!
			float angle;
			float jumpStrength = 250*effect.jumpPower;
			switch(effect.jumpMode) {
			case PowerUpFrogJump.JumpDirectionMode.Fixed:
				angle = effect.fixedAngle * Mathf.Deg2Rad;
				physicController.push(jumpStrength, new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)));
				break;
			case PowerUpFrogJump.JumpDirectionMode.Mixed:
				angle = effect.fixedAngle * Mathf.Deg2Rad;
				// Mixed blends the fixed angle with the ground normal (groundAngle + 90°).
				// Example: fixed 45°, flat ground (normal 90°) and mixFactor 0.5 give 67.5°.
				angle = Mathf.LerpAngle(angle, (physicBody.groundAngle + 90) * Mathf.Deg2Rad, effect.mixFactor);
				physicController.push(jumpStrength, new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)));
				break;
			case PowerUpFrogJump.JumpDirectionMode.Automatic:
				physicController.push(jumpStrength);
				break;
			}
			
			if(soundEffectValnerelJump != null) {
				Instantiate(soundEffectValnerelJump);
			}
			// Each jump also destroys magic paths within radius 20 of the character.
			DestroyMagicPathsAroundValnerel();
		}		
		if(effect.isDone()) {
			physicController.targetSpeed = gameOptions.options.ValnerelRunSpeed;
			animator.speed = 1.0f;
		}
	}
	//-----------------------------------
	public void visitPowerUp(PowerUpSpeedChange effect)
	{
		BasePowerUp.PhaseData phaseData;
		effect.getPhaseData(out phaseData);
		
		switch(phaseData.phase) {
		case BasePowerUp.EffectPhase.Initing:
			// Initing adds an eased share of the extra speed base × (speedFactor - 1), Within uses
			// the full product, and Exiting eases that extra back off. Example: base 200 and
			// factor 1.5 give 300 within.
			currentRunSpeed = gameOptions.options.ValnerelRunSpeed 
				+ Interpolate.EaseInSine(0, gameOptions.options.ValnerelRunSpeed * (effect.speedFactor-1), phaseData.elapsed, phaseData.duration);
			break;
		case BasePowerUp.EffectPhase.Within:
			currentRunSpeed = gameOptions.options.ValnerelRunSpeed * effect.speedFactor;
			break;
		case BasePowerUp.EffectPhase.Exiting:
			currentRunSpeed = gameOptions.options.ValnerelRunSpeed * effect.speedFactor
				- Interpolate.EaseOutSine(0, gameOptions.options.ValnerelRunSpeed * (effect.speedFactor-1), phaseData.elapsed, phaseData.duration);
			break;
		}
		physicController.targetSpeed = currentRunSpeed;
		// The animation speed equals speedFactor in every phase until the effect is done.
		animator.speed = effect.speedFactor;
		
		if(effect.isDone()) {
			physicController.targetSpeed = gameOptions.options.ValnerelRunSpeed;
			animator.speed = 1.0f;
		}
	}
	//-----------------------------------
	public void visitPowerUp(PowerUpResize effect)
	{
		BasePowerUp.PhaseData phaseData;
		effect.getPhaseData(out phaseData);
						
		float facScale = effect.newScale;
		bool affectsMoveSpeed = effect.scaleRunSpeed;

		switch(phaseData.phase) {
		case BasePowerUp.EffectPhase.Initing:
			// The scale eases elastically from 1 toward newScale. When scaleRunSpeed is set, the
			// speed formula uses this eased scale, not newScale.
			facScale = 1 + Interpolate.ElasticEaseInOut(0, 1, phaseData.elapsed, phaseData.duration) * (facScale - 1);
			if(affectsMoveSpeed) { 
				currentRunSpeed = gameOptions.options.ValnerelRunSpeed 
					+ Interpolate.EaseInSine(0, gameOptions.options.ValnerelRunSpeed * (facScale-1), phaseData.elapsed, phaseData.duration);
			}
			break;
		case BasePowerUp.EffectPhase.Within:
			if(affectsMoveSpeed) { 
				currentRunSpeed = gameOptions.options.ValnerelRunSpeed * facScale;		
			}
			break;
		case BasePowerUp.EffectPhase.Exiting:
			facScale -= Interpolate.ElasticEaseInOut(0, 1, phaseData.elapsed, phaseData.duration) * (facScale - 1);
			if(affectsMoveSpeed) { 
				currentRunSpeed = gameOptions.options.ValnerelRunSpeed * facScale
					- Interpolate.EaseOutSine(0, gameOptions.options.ValnerelRunSpeed * (facScale-1), phaseData.elapsed, phaseData.duration);
			}
			break;
		}
		// The collision scale must follow every transform scale change, or collisions keep the old
		// size.
		CSTransform.SetScaleXY(transform, facScale * gameOptions.options.ValnerelScale);
		physicBody.updateCollisionScale();
		
		if(affectsMoveSpeed) { 
			physicController.targetSpeed = currentRunSpeed;
		}

		if(effect.isDone()) {
			if(affectsMoveSpeed) { 
				physicController.targetSpeed = gameOptions.options.ValnerelRunSpeed;
			}
			// Back to the ValnerelScale applied in Awake.
			CSTransform.SetScaleXY(transform, gameOptions.options.ValnerelScale);
			physicBody.updateCollisionScale();
		}
	}
	//-----------------------------------
	public bool onPPhysicCollision(GameObject source, Collider2D collider)
	{
		// A collision with a DetectValnerel object is passed to that object and reported as
		// handled with true; other collisions return false.
		DetectValnerel detectValnerel = collider.gameObject.GetComponent<DetectValnerel>();
		if(detectValnerel != null) {
			detectValnerel.sendWithValnerel(source);
			return true;
		}
		return false;
	}
	//-----------------------------------
	public void setSpeedAdjustEffect(float speedFactor)
	{
		// The factor applies to currentRunSpeed as last computed in Update. Callers must repeat
		// this call each frame to keep the change in force.
		speedAdjustEffect = EffectState.FullEnabled;
		physicController.targetSpeed = currentRunSpeed * speedFactor;
	}
	//-----------------------------------
	public void setPlatformMovement(Vector2 moveVec)
	{
		platformState = EffectState.FullEnabled;
		// The same rule holds here: without a new call, the vector is cleared two Updates later.
		physicController.platformVec = moveVec;
	}
	//-----------------------------------
	public void addEffect(BasePowerUp effect)
	{
		activeEffects.Add(effect);
	}
	//-----------------------------------
	public void onPPhysicAbyss(GameObject source)
	{
		dieReason = DieReason.Abyss;
		gameOver();
	}
	//-----------------------------------
	public void OnGlobalStopGameLogic()
	{
		// Also sent by gameOver's own broadcast. Setting isGameOver without valnerelIsDead enables
		// the stuck push in Update.
		isGameOver = true;
	}
	//-----------------------------------
	IEnumerator PlayDiedScreamLater() {
		// WaitForSeconds counts scaled time; the scream also needs the scream option on.
		yield return new WaitForSeconds(valnerelDeadScreamSuspend);
		if(soundEffectValnerelDiedScream != null && gameOptions.options.ValnerelSoundScream)	{
			Instantiate(soundEffectValnerelDiedScream);
		}
	}
	//-----------------------------------
	public void gameOver() 
	{
		// Runs once. The scream coroutine starts only when a death sound is assigned, and an abyss
		// death plays its own sound instead of spawning the dead body.
		if(isGameOver) 
			return;

		valnerelIsDead = true;
		if(soundEffectValnerelDied != null) {
			Instantiate(soundEffectValnerelDied);
			StartCoroutine(PlayDiedScreamLater());
		}
		if(dieReason == DieReason.Abyss && soundEffectValnerelDieAbyss) {
			Instantiate(soundEffectValnerelDieAbyss);
		}
		if(deadValnerel != null && dieReason != DieReason.Abyss) {
			GameObject o = Instantiate(deadValnerel);
			o.transform.position = transform.position;
		}

		GlobalGameOptions.getGlobalGameOptions().levelCore.onValnerelDied(transform.position.x, transform.position.y, "DIED" );

		isGameOver = true;
		animator.SetTrigger("die");
		physicController.targetSpeed = 0;
		// Effects are cleared, so no later visit restores speed or scale. The push up and to the
		// right with collision mask 0 lets the body fall through everything.
		activeEffects.Clear();
		physicController.push(140, new Vector2(1, 1));
		GetComponent<PPhysicBody>().collisionMask = 0;
		UtilEngine.BroadcastAll("OnGlobalValnerelDied");
		UtilEngine.BroadcastAll("OnGlobalStopGameLogic");
	}
	
	private PPhysicController physicController;
	private PPhysicBody physicBody;
	private Animator animator;
	private static int animHashValnerelFall = 0;
	private static int animHashValnerelRun = 0;
	private static int animHashValnerelTrapped = 0;
}
