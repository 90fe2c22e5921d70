/*
 * A fairy that, when touched, grows a cave light, trails the character, dims in steps and finally
 * flies off and destroys itself. Update runs a fixed chain of InternState phases. The chain goes
 * from waiting, to an elastic grow of caveLight's scale, to active until the character passes a
 * world x border. Then come two elastic shrink steps, each followed by a timed hold, and finally
 * leaving upward and Left. setState stamps startTime from the local time counter, and each timed
 * phase measures its progress against that stamp. updateFollowLight keeps caveLight above the
 * fairy in every phase up to Left.
 */
using UnityEngine;

public class CaveFairy : MonoBehaviour {

	enum InternState {WaitForCollection, Activating, Active, DegradingTo1, Degraded1, DegradingTo2, Degraded2, Leaving, Left, EscapeValnerelDeadOrLevelDone}

	[Range(0.0f,0.2f)]
	public float followValnerelPowerX = 0.01f;
	[Range(0.0f,0.2f)]
	public float followValnerelPowerY = 0.01f;
	public float valnerelOffsetX = (0.0f);
	public float valnerelOffsetY = (100.0f);
	[Range(0.0f,0.2f)]
	public float escapePower = 0.01f;
	public GameObject caveLight;
	
	public float activeDuration = (5.0f);
	public float degrade1Duration = (2.0f);
	public float degrade2Duration = (2.0f);
	float transitionDuration = (0.7f);
	
	public float lightPowerScale = 7.0f;
	public float lightPowerDegrade1Scale = 5.0f;
	public float lightPowerDegrade2Scale = 1.0f;
	
	public float lightOffBorder;
	
	public GameObject collectionSound;
	
	InternState internState = InternState.WaitForCollection;
	GlobalGameOptions gameOptions;
	float startTime;
	float time;
	ParticleSystem particles;
	/// <summary>
	/// Start fixes this world x from lightOffBorder relative to the start position: starting at x
	/// 1000 with lightOffBorder 500 gives 1500.
	/// </summary>
	float absBorderX;
	/// <summary>
	/// innerOffset holds the sine bob applied last frame, so updateFollowValnerel can take it off
	/// before smoothing.
	/// </summary>
	float innerOffset;
	float innerOffsetAngle;
	/// <summary>
	/// Start overwrites this with the fairy's own x scale. The Activating phase then grows
	/// caveLight from that value.
	/// </summary>
	float startScale = 0.1f;
	
	// Use this for initialization
	public void Start () {
		gameOptions = GlobalGameOptions.getGlobalGameOptions();
		startScale = CSTransform.GetScaleX(transform);
		particles = transform.GetComponentInChildren<ParticleSystem>();
		particles.enableEmission = false;
		absBorderX = lightOffBorder + transform.position.x;
		innerOffsetAngle = Random.Range(0.0f, Mathf.PI*2);
	}
	
	public void collisionWithValnerelObject(GameObject valnerel) {
		// Only the first touch counts. Later calls find a different state, and Activating also
		// disables the collider.
		if(internState == InternState.WaitForCollection) {
			setState(InternState.Activating);
			if(collectionSound) {
				Instantiate(collectionSound);
			}
			
		}

	}
	
	void setState(InternState state) {
		
		if(state == InternState.Activating) {
			// Activate Light
			GetComponent<CircleCollider2D>().enabled = false;
			particles.enableEmission = true;
		}
		else if(state == InternState.DegradingTo2) {
			particles.enableEmission = false;
		}
		
		internState = state;
		// Each timed phase computes (time - startTime) / duration against this stamp.
		startTime = time;
	}
	
	// Update is called once per frame
	void Update () {

		float dt = TimeEx.GameDeltaTime;
		
		if(internState == InternState.WaitForCollection) {
			updateFollowLight();
		}
		else if(internState == InternState.Activating) {
			updateFollowLight();
			updateFollowValnerel();
			// The transition lasts 0.7 s: 0.35 s after the touch, percent is 0.5 and the light
			// sits partway along its elastic curve from startScale to lightPowerScale.
			float percent = Mathf.Clamp01((time-startTime)/transitionDuration);
			if(percent >= 1) {
				setState(InternState.Active);
			}
			else {
				float scale = Interpolate2.ElasticEaseOut(startScale, lightPowerScale, percent);
				CSTransform.SetScaleXY(caveLight.transform, scale, scale);
			}
		}
		else if(internState == InternState.Active) {
			updateFollowLight();
			updateFollowValnerel();
			// This phase has no timer. It ends only when the character's x passes absBorderX.
			if(gameOptions.MainCharacter.transform.position.x > absBorderX) {
				setState(InternState.DegradingTo1);
			}
		}
		else if(internState == InternState.DegradingTo1) {
			updateFollowLight();
			updateFollowValnerel();
			float percent = Mathf.Clamp01((time-startTime)/transitionDuration);
			if(percent >= 1) {
				setState(InternState.Degraded1);
			}
			else {
				float scale = Interpolate2.ElasticEaseOut(lightPowerScale, lightPowerDegrade1Scale, percent);
				CSTransform.SetScaleXY(caveLight.transform, scale, scale);
			}
		}
		else if(internState == InternState.Degraded1) {
			updateFollowLight();
			updateFollowValnerel();
			// The degraded light is held for degrade1Duration seconds; with the default 2.0, this
			// phase ends 2 s after it began.
			float percent = Mathf.Clamp01((time-startTime)/degrade1Duration);
			if(percent >= 1) {
				setState(InternState.DegradingTo2);
			}
		}
		else if(internState == InternState.DegradingTo2) {
			updateFollowLight();
			updateFollowValnerel();
			float percent = Mathf.Clamp01((time-startTime)/transitionDuration);
			if(percent >= 1) {
				setState(InternState.Degraded2);
			}
			else {
				float scale = Interpolate2.ElasticEaseOut(lightPowerDegrade1Scale, lightPowerDegrade2Scale, percent);
				CSTransform.SetScaleXY(caveLight.transform, scale, scale);
			}
		}
		else if(internState == InternState.Degraded2) {
			updateFollowLight();
			updateFollowValnerel();
			float percent = Mathf.Clamp01((time-startTime)/degrade2Duration);
			if(percent >= 1) {
				setState(InternState.Leaving);
			}
		}
		else if(internState == InternState.Leaving) {
			updateFollowLight();
			
			// The target is 300 units left of the character at y 1000. The offsets added below
			// move it to y 1100 by default.
			Vector3 dest = gameOptions.MainCharacter.transform.position;
			dest .y = 1000.0f;
			dest .x = dest.x-300.0f;
			
			// Each frame moves the fairy a fixed share of the remaining gap: with escapePower
			// 0.01, it covers 1% of the distance per frame.
			this.transform.position = this.transform.position*(1-escapePower)+(dest+new Vector3(valnerelOffsetX, valnerelOffsetY, 0.0f))*escapePower;
			// Left at y 800, short of the 1000 target plus valnerelOffsetY, so the exponential
			// approach does finish; with escapePower 0 the fairy never leaves.
			if(transform.position.y >= 800.0f) {
				setState(InternState.Left);
			}
		}
		else if(internState == InternState.Left) {
			// This destroys the fairy's own GameObject. caveLight is not touched here.
			Destroy(this.gameObject);
		}
		// time advances after the state logic, so a phase entered this frame measures dt of
		// progress on the next one.
		time += dt;
	}
	
	void updateFollowValnerel() {
		
		Vector3 valnerelPos = gameOptions.MainCharacter.transform.position;

		// This is exponential smoothing toward the character plus the offsets. With power 0.01, a
		// fairy at x 0 and a target at 100 moves to 1 this frame.
		float newX = this.transform.position.x*(1-followValnerelPowerX)+(valnerelPos.x+valnerelOffsetX)*followValnerelPowerX;
		float newY = (this.transform.position.y-innerOffset)*(1-followValnerelPowerY)+(valnerelPos.y+valnerelOffsetY)*followValnerelPowerY;

		// sinus inner offset
		innerOffset = Mathf.Sin(time+innerOffsetAngle)*3;

		// The sine bob of ±3 units is taken off the position before smoothing and added after it,
		// so it does not accumulate into the position.
		CSTransform.SetValues(transform, newX, newY+innerOffset);
	}
	
	void updateFollowLight() {
		GameObject fairy = gameObject;
		if(fairy != null) {
			
			if(!fairy.activeSelf) {
				gameObject.SetActive(false);
			}
			// The light is placed CaveFollowLight.generallOffset (2000) units above the fairy.
			CSTransform.SetValues(caveLight.transform, fairy.transform.position.x, fairy.transform.position.y+CaveFollowLight.generallOffset);
		}
	}
	
	public void OnDrawGizmos() {
		// The gizmo draws a yellow vertical strip at lightOffBorder from the current position.
		// absBorderX, however, is fixed from the position at Start.
		UtilDraw.drawBox(transform.position.x+lightOffBorder, -10000, 10, 20000, Color.yellow);
	}
	
}
