/*
 * Drives an attacker that waits until the character passes a border on x. It then enters from
 * beyond the camera's left edge, dimmed and shrunk, and grows and brightens into the foreground as
 * it nears the right view edge. It holds there for one second, then tilts and moves left. Start
 * caches renderers and scales and builds a four-state XStateMachine that Update advances through
 * an XMachinePlayer, moving the object per state. onNewState, the IXMachineObject callback handed
 * to the player with this, sets colour, sorting layer, scale and collision at each transition. The
 * first two transitions are switched on through onActivation and by Update once the approach
 * completes.
 */
using UnityEngine;

public class BackgroundAttacker : MonoBehaviour, IXMachineObject {
	
	public float appraochSpeed = 400f;
	public float attackSpeed = (300.0f);
	
	//sweet ends after distance is lower than x
	public float toForegroundDistance = 150.0f;
	public float activationBorder = 100f;
	
	
	XState stateWaitForBorder = new XState("WaitForForBorder");
	XState stateApproachFromBackground = new XState("ApproachFromBackground");
	XState stateWaitInFront = new XState("WaitInFront");
	XState stateAttack = new XState("Attack");
	XStateMachine machine = new XStateMachine("BackgroundAttacker");
	XMachinePlayer behavior;
	XEventTrigger triggerBorder;
	XEventTrigger triggerApproached;
	
	Color foregroundColor = new Color(1.0f,1.0f,1.0f);
	Color backgroundColor = new Color(0.396f, 0.2745f, 0.2745f);
	
	float scaleForeground = 1.0f; 
	float scaleBackground;
	float figureWidth = 120.0f;
	
	float startY;
	float startX;
	float gameSpeed = (270.0f);
	float waitDistance;
	
	public GameObject attackSound;
	
	ValnerelController valnerel;
	Renderer[] renderer;
	bool abortBecauseValnerelIsDead;
	
	public void Start() {
		GlobalGameOptions gameOptions = GlobalGameOptions.getGlobalGameOptions();
		valnerel = gameOptions.MainCharacter.GetComponent<ValnerelController>();
		renderer = gameObject.GetComponentsInChildren<Renderer>(true);
		if(valnerel != null) {
			gameSpeed = gameOptions.options.ValnerelRunSpeed;
		}
		scaleForeground = transform.localScale.x;
		// The background look is 70% of the authored x scale: a scale of 1.0 starts the approach
		// at 0.7.
		scaleBackground = scaleForeground*0.7f;
		startX = CSTransform.GetX(transform);
		startY = CSTransform.GetY(transform);
		setupMachine();
	}
	
	void setupMachine() {
		
		
		// Each of the two XEventTrigger transitions is switched on only by setting its enabled
		// flag, in onActivation and in Update. The wait-in-front state leaves on its own after 1.0
		// s.
		machine.setStartState(stateWaitForBorder);
		
		triggerBorder = new XEventTrigger(stateApproachFromBackground);
		stateWaitForBorder.addEvent(triggerBorder);
		
		triggerApproached = new XEventTrigger(stateWaitInFront);
		stateApproachFromBackground.addEvent(triggerApproached);
		
		stateWaitInFront.addEvent(new XEventTimeElapsed(stateAttack, 1.0f));

		
		behavior = new XMachinePlayer(machine, this);
	}	
	
	public void Update() {
	
		float dt = TimeEx.GameDeltaTime;
		
		XState state = behavior.update(dt);
		
		if(state == stateWaitForBorder) {



			// With startX 500 and activationBorder 100, activation happens once the character's x
			// exceeds 600. A child BackgroundAttackerActivation can also activate earlier.
			if(CSTransform.GetX(valnerel.transform) > startX+activationBorder) {
				onActivation();
			}			
		}
		else if(state == stateApproachFromBackground) {
			
			// By default this is 270 + 400 = 670 units per second, so the figure overtakes the
			// running character and the camera.
			float vx = gameSpeed+appraochSpeed;

			Camera cam = Camera.main;
			float halfViewWidth = cam.aspect*cam.orthographicSize;
			

			// This is the gap from the figure's right edge to the right edge of the orthographic
			// view. The half view width is aspect times orthographicSize.
			float distanceToCamera = CSTransform.GetX(cam.transform)+halfViewWidth-CSTransform.GetX(transform)-figureWidth*0.5f;
			
			
			
			if(distanceToCamera < toForegroundDistance && !abortBecauseValnerelIsDead) {
				// percent is 0 at toForegroundDistance from the edge and 1 at the edge: a gap of
				// 75 out of 150 gives 0.5.
				float percent = 1.0f-Mathf.Clamp01(distanceToCamera/toForegroundDistance);

				
				// The approach completes only here, so once OnGlobalValnerelDied sets the flag,
				// the figure keeps flying at full speed and never reaches the front states.
				if(percent >= 1.0f) {
					triggerApproached.enabled = true;
				}
				else {
					
					float t = Interpolate.EaseInQuad(0.0f, 1.0f, percent, 1f);
					// As t goes to 1, the speed eases from 670 down to 270 + 40 = 310, so only a
					// tenth of the approach speed remains on top of the game speed.
					vx = gameSpeed+appraochSpeed-appraochSpeed*t*0.9f;
					//lerpedspeed
					float scale = Interpolate.EaseInCirc(0.0f, 1.0f, percent, 1f);
					
					CSTransform.SetScaleXY(transform, scaleBackground+(scaleForeground-scaleBackground)*scale);
					setMixColor(Color.Lerp(backgroundColor, foregroundColor, scale));
				}
			}
			
			CSTransform.SetX(transform, CSTransform.GetX(transform)+vx*dt);
			
			
			flySinus();
			
		}
		else if(state == stateWaitInFront) {
			
			// This keeps the x offset to the camera that onNewState captured on arrival, so the
			// figure moves along with the view.
			CSTransform.SetX(transform, CSTransform.GetX(Camera.main.transform)+waitDistance);
			flySinus();
		}
		else if(state == stateAttack) {

			// The z rotation ramps from 0 to 10 as the clamped state-time percent from
			// getTimeInStatePercentClamped(0.1f) reaches 1. After that, the figure only moves left
			// at attackSpeed.
			CSTransform.SetRotZ(transform, behavior.getTimeInStatePercentClamped(0.1f)*10f);
			
			CSTransform.SetX(transform, CSTransform.GetX(transform)-attackSpeed*dt);
		}

		
	}
	
	void flySinus() {
		// The figure bobs ±10 units around startY. The bob is driven by Time.fixedTime rather than
		// TimeEx, so it does not follow game time.
		CSTransform.SetY(transform, startY+Mathf.Sin(Time.fixedTime*3)*10f);
		
		
	}

	public void onNewState(XState oldState, XState newState, float timeInOldState) {
		if(newState == stateWaitForBorder) {
			// Alpha 0, which stays 0 after setMixColor halves it, hides the figure, and its
			// colliders are off while it waits.
			setMixColor(new Color(1.0f,1.0f,1.0f,0.0f));
			setCollisionEnabled(false);
		}
		else if(newState == stateApproachFromBackground) {
			Camera cam = Camera.main;
			float halfViewWidth = cam.aspect*cam.orthographicSize;
			// The figure starts half its width beyond the left view edge, so it slides in from out
			// of sight.
			CSTransform.SetX(transform, CSTransform.GetX(cam.transform)-halfViewWidth-figureWidth*0.5f);
			setMixColor(backgroundColor);
			setSortingLayer("Background1", 0);
			CSTransform.SetScaleXY(transform, scaleBackground);
		}
		else if(newState == stateWaitInFront) {
			
			waitDistance = CSTransform.GetX(transform) - CSTransform.GetX(Camera.main.transform);
			// The negative x scale mirrors the figure horizontally. Colliders go on only now, so
			// it cannot be hit during the approach.
			CSTransform.SetScaleXY(transform, -scaleForeground, scaleForeground);
			
			setCollisionEnabled(true);
			setMixColor(foregroundColor);
			setSortingLayer("Front1", 0);
		}
		else if(newState == stateAttack) {
			if(attackSound) {
				Instantiate(attackSound);
			}
		}
	}
	
	void setCollisionEnabled(bool enable) {
		// The true argument also collects colliders on inactive children.
		Collider2D []cols = gameObject.GetComponentsInChildren<Collider2D>(true);
		for(int i = 0; i < cols.Length; ++i) {
			// The activation trigger keeps its own state; it turns itself off once it fired.
			if(cols[i].GetComponent<BackgroundAttackerActivation>() == null) {
				cols[i].enabled = enable;
			}
		}
	}

	void setMixColor(Color c) {
		if(renderer == null) {
			return;
		}
		
		//white
		c *= 0.5f;
		
		for(int i = 0; i < renderer.Length; ++i) {
			renderer[i].material.color = c;
		}
	}
	void setSortingLayer(string name) {
		if(renderer == null) {
			return;
		}
		for(int i = 0; i < renderer.Length; ++i) {
			renderer[i].sortingLayerName = name;
		}
	}
	void setSortingLayer(string name, int index) {
		if(renderer == null) {
			return;
		}
		for(int i = 0; i < renderer.Length; ++i) {
			renderer[i].sortingLayerName = name;
			renderer[i].sortingOrder = index;
		}
	}	
	
	
	public GameObject getGameObject () {
		return gameObject;
	}
	
	public void onActivation() {
		// This is called by the child BackgroundAttackerActivation on touch and by Update once the
		// border is passed. It only enables the transition; the state machine player takes it.
		triggerBorder.enabled = true;
	}

	public void OnGlobalValnerelDied () {
		// This flag is read only during the approach, where it stops the transition to the front.
		abortBecauseValnerelIsDead = true;
	}

}
