/*
 * Moves a fairy through four states, with time kept on a local clock advanced by the game delta.
 * stateTime marks when the current state began. While following, the target orbits the friend's
 * position raised by heightOffset. Hiding uses the same orbit but at a fixed base height of 800.
 * Bringing the friend back drifts left while easing down from 800. Exhausted falls while swaying,
 * and it is terminal: MagicExhausted and both global callbacks refuse to leave it.
 */
using UnityEngine;

public class FairyMovement : MonoBehaviour
{
	public GameObject friend;
	
	[Range(0, 100)]
	public float followSpeed = 10;
	[Range(0, 300)]
	public float heightOffset = 20;
	public float xRadius;
	public float yRadius;
	
	public GameObject exhaustionParticlesPrefab;
	public GameObject exhaustionSoundEffect;
	
	private InternState state;
	private float valnerelDieY;
	private float stateTime;
	private float time;
	private GlobalGameOptions options;
	private InGameGui gui;
	
	private Vector2 exhaustionStartPos;

	// Use this for initialization
	void Start ()
	{
		options = GlobalGameOptions.getGlobalGameOptions();
		gui = FindObjectOfType<InGameGui>();
		
		if (friend == null) {
			friend = options.MainCharacter;
			if (friend == null) {
				// With no friend found the component disables itself, so Update never reads a
				// missing friend transform.
				enabled = false;
			}
		}
	}
	
	public void MagicExhausted()
	{
		// Repeated calls are ignored, so the particles, sound and warning fire only once.
		if (state == InternState.Exhausted) return;
		
		setState(InternState.Exhausted);
		gui.showWarningText(100, ValnerelI18N.instance.getTranslated(ValnerelI18N.Keys.fairy_exhausted));
	}
	
	enum InternState {
		FollowValnerel, HideInCeiling, GetValnerelBack, Exhausted
	}
	
	// Update is called once per frame
	void Update ()
	{
		float dt = TimeEx.GameDeltaTime;
		
		if (state == InternState.FollowValnerel || state == InternState.HideInCeiling)
		{
			float baseY = friend.transform.position.y;
			if (state == InternState.HideInCeiling) {
				baseY = 800;
			}
			
			Vector3 placeTarget = new Vector3(friend.transform.position.x + Mathf.Cos(Time.fixedTime)*xRadius,
				baseY + heightOffset + Mathf.Sin(Time.fixedTime)*yRadius,
				friend.transform.position.z);
			
			// The step is capped at followSpeed*10 per second; e.g. followSpeed 10 at dt 0.02
			// moves at most 2 units this frame.
			Vector2 posNew = Vector2.MoveTowards(transform.position, placeTarget, followSpeed*10*dt);
			transform.position = new Vector3(posNew.x, posNew.y, transform.position.z);
		}
		else if (state == InternState.GetValnerelBack)
		{
			// t reaches 1 after 1.5 s of state time and stays there, so y then holds still while x
			// keeps drifting at 430 units per second.
			float t = Mathf.Clamp01((time-stateTime)/(1.5f));
			
			float x = CSTransform.GetX(transform) - 430*dt;
			float y = 800 - Interpolate2.BackEaseOut(0, 450, t);
			transform.position = new Vector3(x, y, 0);
		}
		else if (state == InternState.Exhausted)
		{
			float timeDelta = time-stateTime;
			
			// 2π times the elapsed time gives one full ±50 sway per second around the x where
			// exhaustion began, while y falls 300 units per second.
			float x = exhaustionStartPos.x + Mathf.Sin(2*Mathf.PI*timeDelta)*50;
			float y = CSTransform.GetY(transform) - dt*300;
			transform.position = new Vector3(x, y, 0);
		}
		
		time += dt;
	}
	
	void setState(InternState s)
	{
		if (s == InternState.HideInCeiling) {
			valnerelDieY = CSTransform.GetY(friend.transform);
		}
		else if (s == InternState.Exhausted)
		{
			exhaustionStartPos = transform.position;
			if (exhaustionParticlesPrefab) {
				GameObject particles = (GameObject)Instantiate(exhaustionParticlesPrefab);
				CSTransform.SetValues(particles.transform, CSTransform.GetX(transform), CSTransform.GetY(transform));
			}
			if (exhaustionSoundEffect) {
				Instantiate(exhaustionSoundEffect);
			}
		}
		// Stamping the local clock here makes every elapsed-time calculation in Update start at
		// zero on entry.
		stateTime = time;
		state = s;
	}
	
	public void OnGlobalValnerelDied()
	{
		if (state != InternState.Exhausted) {
			setState(InternState.HideInCeiling);
		}
	}
	
	public void OnGlobalWitchBroughtValnerelHome()
	{
		if (state != InternState.Exhausted) {
			setState(InternState.GetValnerelBack);
		}
	}
}
