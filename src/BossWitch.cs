/*
 * Runs the boss witch's defeat and her outro. While Flying, each OnHitWitch call takes one life
 * point and reports progress, and at zero she becomes Beaten, then falls and spins. After that the
 * outro text scrolls (ScrollText), fades (ScrollFade), and the level is finished (Done). Update
 * eases the GUI progress bar toward the remaining life fraction every frame and drives the fall,
 * scroll, fade and red hit flash. Game timers run on TimeEx.GameDeltaTime, while the text scroll
 * uses unscaled time.
 */
using UnityEngine;
using UnityEngine.UI;

public class BossWitch : MonoBehaviour
{
	enum InternState {
		Flying,
		Beaten,
		ScrollText,
		ScrollFade,
		Done
	}
	
	private InternState state;

	private float time = 0.0f;
	private float stateTime = 0.0f;
	
	public GameObject[] hitSound;
	public GameObject crashSound;
	public GameObject levelDoneSound;

	// Has the witch haven beaten on every cycle
	public int witchLife = 20;

	/// <summary>
	/// Hits left; copied from witchLife in Start and clamped to 0 on the hit that beats her.
	/// </summary>
	private int currentWitchLife = 0;

	public float lowerPower = 10.0f;
	public float lowerDuration = 2.0f;
	public float rotationDuration = 0.3f;
	public float hitSoundSuspention = 0.2f;
	
	public float hitColorAnimationDuration = 1.0f;
	
	private InGameGui gui;
	private Animator animator;
	
	private float destValue = 1.0f;
	private float currentValue = 1.0f;
	
	/// <summary>
	/// Per-frame x change recorded while Flying; after the defeat it keeps being added each frame,
	/// so she drifts on in the direction she was flying.
	/// </summary>
	private float lastSpeedX = 0.0f;
	private float lastX = 0.0f;
	
	private float rotation = 0.0f;
	private float rotationSpeed = 350.0f;

	private float lastHitSoundTime = 0.0f;
	
	public Text outroText;
	/// <summary>
	/// Outro scroll speed in UI units per unscaled second; starts at 55 and rises toward 400 after
	/// the first screen click.
	/// </summary>
	private float speed = 55;

	private WitchAi witchAi;
	/// <summary>
	/// Game time at which the current red flash started; 0 means none has started.
	/// </summary>
	private float hitAnimationStart = 0.0f;
	
	private bool hitColored;
	
	private LevelCore levelCore;
	private float beatenTime = 0.0f;
	private bool speedup = false;

	

	
	void Start () {
		currentWitchLife = witchLife;
		gui = FindObjectOfType<InGameGui>();
		animator = GetComponent<Animator>();
		witchAi = GetComponent<WitchAi>();

		levelCore = GlobalGameOptions.getGlobalGameOptions().levelCore;
		levelCore.currentSession.InitAsBossLevel();
	}
	

	void Update () {
		float dt = TimeEx.GameDeltaTime;
		
		// The bar's target is the remaining life fraction, e.g. 15 of 20 gives 0.75; the shown
		// value moves toward it through UtilMath.IncrementTowards with rate 0.4 instead of
		// jumping.
		destValue = (float)currentWitchLife / witchLife;
		currentValue = UtilMath.IncrementTowards(currentValue, destValue, 0.4f, dt);
		gui.OverwriteProgress(currentValue);

		
		if (state == InternState.Flying) {
			lastSpeedX = (transform.position.x) - lastX;
			lastX = transform.position.x;
		} else if (state == InternState.Beaten || state == InternState.ScrollFade || state == InternState.ScrollText) {
			// The fall eases in over lowerDuration to a descent of lowerPower per second while
			// spinning at rotationSpeed degrees per second; this also keeps running through
			// ScrollText and ScrollFade.
			float t = Mathf.Clamp01((time - beatenTime) / lowerDuration);
			float lower = Interpolate.EaseInCirc(0.0f, 1.0f, t, 1.0f);
			t = Mathf.Clamp01((time - beatenTime) / rotationDuration);
			float roter = Interpolate.EaseInCirc(0.0f, 1.0f, t, 1.0f);
		
			CSTransform.SetY(transform, transform.position.y - lowerPower * lower * dt);
			rotation += rotationSpeed * dt;
			CSTransform.SetRotZ(transform, rotation);
			CSTransform.SetX(transform, transform.position.x + lastSpeedX);
		
			if (state == InternState.Beaten) {
				// The outro starts only after she has fallen for over a second and is below y 100.
				if ((time - stateTime) > 1.0f) {
					if (CSTransform.GetY(transform) < 100.0f) {
						SetState(InternState.ScrollText);
					}
				}
			}
		}
		
		if (state == InternState.ScrollText) {
			float maxSpeed = 400.0f;

			if(speedup && speed < maxSpeed) {
				speed = UtilMath.SmoothValue(speed, maxSpeed, 0.034f);
			}

			SetScrollY(GetScrollY() + Time.unscaledDeltaTime * speed);

			// The text counts as scrolled out once its anchored y passes 1000.
			if (GetScrollY() > 1000)  {
				SetState(InternState.ScrollFade);

			}
		} else if (state == InternState.ScrollFade) {
			// Alpha goes from 1 to 0 over 0.3 game seconds while the text keeps scrolling, then
			// Done is entered.
			float t = Mathf.Clamp01((time - stateTime) / 0.3f);
			if (t >= 1) {
				SetState(InternState.Done);
				
			}
			
			outroText.color = new Color(1, 1, 1, 1.0f - t);
			SetScrollY(GetScrollY() + Time.unscaledDeltaTime * speed);
		}
		
		if (state == InternState.Flying || state == InternState.Beaten) {
		    // The tint is reset to white each frame and reapplied only while a flash runs, so the
		    // frame after a flash ends restores white once.
		    if (hitColored) {
				witchAi.setMixColor(new Color(1.0f, 1.0f, 1.0f, 1.0f));
		    	hitColored = false;
		    }

			if (hitAnimationStart > 0.0f && (time - hitAnimationStart) <= hitColorAnimationDuration) {
				float flashProgress = Mathf.Clamp01((time - hitAnimationStart) / hitColorAnimationDuration);

				// Fade swings between 0 and 1, starting at 0.5 and cycling about six times over
				// the duration since the phase covers 40 radians; green and blue then swing
				// between 0.5 and 1, giving a pulsing red tint.
				float fade = (Mathf.Sin(Mathf.PI + flashProgress * 40) + 1.0f) * 0.5f;
				if (flashProgress >= 1) {
					fade = 1.0f;
				}
				
				hitColored = true;
				witchAi.setMixColor(new Color(1.0f, 0.5f + fade * 0.5f, 0.5f + fade * 0.5f, 1.0f));
					
			}
			
		}
		
		time += dt;
	}

        public void OnEarlyExitClick()
        {
    	    if (state == InternState.Flying)
	        {
			// Setting both counters to 1 makes the following hit beat her at once and report 100
			// percent.
			witchLife = 1;
			currentWitchLife = 1;

			OnHitWitch();
	    }
		
	}

    public void OnGlobalScreenClick() {
		if (state == InternState.ScrollText)
		{
        		// The first click during the scroll speeds it up; a second one skips to the fade.
        		if (!speedup)
		    {
				speedup = true;
		    } else
		    {
				SetState(InternState.ScrollFade);
		    }
		}
	}
	
	

	public void OnHitWitch() {
	    if (state == InternState.Flying) {
			currentWitchLife--;
			if (currentWitchLife <= 0) {
				SetState(InternState.Beaten);
				currentWitchLife = 0;
			}
			// Percentage of life taken, e.g. witchLife 20 with 15 left gives 5/20, which is 25.
			int progress = (int)(Mathf.Clamp01((float)(witchLife - currentWitchLife) / witchLife)  * 100);
			levelCore.currentSession.UpdateBossLevelProgress(progress);

			// A random hit sound plays only when more than hitSoundSuspention seconds have passed
			// since the last one.
			if ( (hitSound.Length > 0) && (time - lastHitSoundTime) > hitSoundSuspention) {
				GameObject prefab = hitSound[UnityEngine.Random.Range(0, hitSound.Length)];
				if (prefab) {
					GameObject.Instantiate(prefab);
				}
				lastHitSoundTime = time;
			}
			
			// A new flash starts only when none has run or the previous one has finished, so hits
			// during a flash do not restart it.
			if (hitAnimationStart == 0.0f || (time - hitAnimationStart) > hitColorAnimationDuration ) {
				hitAnimationStart = time;
			}
		}
	}
	

	private void SetState(InternState s, bool forceSet = false) {
		if (state == s && !forceSet) {
			return;
		}
		
		// The defeat freezes play: the AI is disabled, the camera stops following, game logic is
		// told to stop by broadcast, and the fall timer starts.
		if (s == InternState.Beaten) {
			GetComponent<WitchAi>().enabled = false;
			
			animator.SetTrigger("hide");
			
			Camera.main.GetComponent<MainCamera>().DoNotFollow = true;
			
			UtilEngine.BroadcastAll("OnGlobalStopGameLogic");
			
			beatenTime = time;

			if (crashSound) {
				GameObject.Instantiate(crashSound);
			}
			if (levelDoneSound) {
				GameObject.Instantiate(levelDoneSound);
			}

			InGameGui gui = FindObjectOfType<InGameGui>();
			if (gui) {
				gui.HidePauseButton();
			}

			
		} else if (s == InternState.Done) {
			GlobalGameOptions.getGlobalGameOptions().levelCore.onLevelFinished();

			UtilEngine.BroadcastAll("OnGlobalValnerelFinishedLevel");
		} else if (s == InternState.ScrollText) {
			outroText.text = ValnerelI18N.instance.getTranslatedFormat ("finished_text", "\n\n\n\n\n", "\n");
			
			outroText.gameObject.SetActive(true);
			
			// The text starts just below its anchor at y -10, fully opaque.
			SetScrollY(-10);
			
			
			outroText.color = new Color(1, 1, 1, 1);
			
			
		}
		
		state = s;
		stateTime = time;
	}

	private float GetScrollY() {
		return (outroText.gameObject.transform as RectTransform).anchoredPosition.y;
	}

	private void SetScrollY(float y) {
		RectTransform tf = outroText.gameObject.transform as RectTransform;
		tf.anchoredPosition = new Vector2(tf.anchoredPosition.x, y);
	}
}
