/*
 * A light sprite that stays generallOffset above a followed object and can pulse its scale. When
 * its bonus is collected, it grows and fades out over 1.5 s and then destroys itself. The state is
 * Animated, Static or Collected. Start records the initial scale that the pulse is added to.
 * OnBonusCollect re-enables the component, so the fade also runs after initAnimated(false) has
 * disabled it.
 */
using UnityEngine;

public class CaveFollowLight : MonoBehaviour {

	public GameObject followObject;
	public bool animated;
	/// <summary>
	/// The same 2000-unit offset is used by CaveFairy and CaveLightSpawner to place lights above
	/// their objects.
	/// </summary>
	public const float generallOffset = 2000.0f;
	
	enum InternState{Animated, Static, Collected}
	
	InternState state = InternState.Static;
	float pulsePhase;

	Vector2 initialScale;
	float time;
	public float lightSize = (100.0f);
	
	float stateTime;
	Vector2 collectStateScale;
	
	// Use this for initialization
	void Start () {
		initialScale = new Vector2(CSTransform.GetScaleX(transform), CSTransform.GetScaleY(transform));
		if(animated) {
			initAnimated(true);
		}
	}
	
	public void initAnimated(bool animated) {
		if(!animated) {
			enabled = false;
			setState(InternState.Static);
		}
		else {
			setState(InternState.Animated);
		}
	}
	
	// Update is called once per frame
	void Update () {

		float dt = TimeEx.GameDeltaTime;
		
		if(state == InternState.Animated || state == InternState.Static) {
			if(followObject != null) {
				
				float height = followObject.transform.position.y+generallOffset;
				// The height never drops below 1000: an object at y -1500 would give 500, which is
				// raised to 1000.
				if(height < 1000.0f) {
					height = 1000.0f;
				}
				CSTransform.SetValues(transform, followObject.transform.position.x, height);
			}
		}
		
		if(state == InternState.Animated) {
			float intensity = 0.1f;
			// The pulse adds between 0 and 0.1 to each axis, with y shifted in phase by 0.2π. The
			// phase advances 8 radians per second of game time.
			CSTransform.SetScaleXY(transform, 
			                       initialScale.x+(0.5f+Mathf.Sin(pulsePhase)*0.5f)*intensity, 
			                       initialScale.y+(0.5f+Mathf.Sin(pulsePhase+0.2f*Mathf.PI)*0.5f)*intensity);				
			   
			pulsePhase += dt*8;
		}

		if(state == InternState.Collected) {
			float stateDuration = 1.5f;

			float percent = Mathf.Clamp01((time-stateTime)/stateDuration);

			if(percent >= 1) {
				Destroy(this.gameObject);
			}
			else {
				// Over 1.5 s, the scale grows by up to 1 on each axis while alpha falls from 1 to
				// 0.
				CSTransform.SetScaleXY(transform, collectStateScale.x+(percent), collectStateScale.y+(percent));
				SpriteRenderer rend = GetComponent<SpriteRenderer>();
				if(rend) {
					rend.color = new Color(rend.color.r, rend.color.g, rend.color.b, 1.0f - percent);
				}
			}
			
			
		}

		
		time += dt;
	}
	
	void setState(InternState s) {
		if(s == InternState.Collected) {
			// The current scale is captured so the collect growth continues from whatever the
			// pulse had reached.
			collectStateScale.x = CSTransform.GetScaleX(transform);
			collectStateScale.y = CSTransform.GetScaleY(transform);
		}
		stateTime = time;
		state = s;
	}
	public void OnBonusCollect() {
		this.enabled = true;
		setState(InternState.Collected);
	}
}
