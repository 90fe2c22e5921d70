/*
 * Moves an object back and forth along Y, or along X when leftRight is set, between its start and
 * start plus distance. Four states cycle: move out over moveATime, rest, move back over moveBTime,
 * rest, each switched by a time-elapsed event. Update eases the position during moves from the
 * recorded start, and onNewState snaps it to the exact end at each rest. OnInit and OnDeInit
 * switch motion on and off.
 */
using UnityEngine;

public class ObstacleUpDown : MonoBehaviour, IXMachineObject {
	
	public float distance;
	
	public float moveATime = 1.0f;
	public float moveBTime = 1.0f;
	public float restTime;
	
    public Interpolate.EaseType easeFunctionA;
    public Interpolate.EaseType easeFunctionB;
	public bool leftRight;
	
	private Interpolate.Function easeFunctionPtrA;
	private Interpolate.Function easeFunctionPtrB;
	private float moved;
	private float startX;
	private float startY;
	private XMachinePlayer smPlayer;
	
	public bool inited = true;
	
	private XStateMachine sm = new XStateMachine(string.Empty);
	private XState stateMoveA = new XState(null);
	private XState stateRestA = new XState(null);
	private XState stateMoveB = new XState(null);
	private XState stateRestB = new XState(null);
	
	// Use this for initialization
	void Start ()
	{		
		easeFunctionPtrA = Interpolate.Ease(easeFunctionA);
		easeFunctionPtrB = Interpolate.Ease(easeFunctionB);
		
		// Both rests use restTime, while each move has its own duration and ease.
		stateMoveA.addEvent(new XEventTimeElapsed(stateRestA, moveATime));
		stateRestA.addEvent(new XEventTimeElapsed(stateMoveB, restTime));
		stateMoveB.addEvent(new XEventTimeElapsed(stateRestB, moveBTime));
		stateRestB.addEvent(new XEventTimeElapsed(stateMoveA, restTime));
		
		sm.setStartState(stateMoveA);
		smPlayer = new XMachinePlayer(sm, this);
		
		// Both start coordinates are stored, but only the axis chosen by leftRight is written, so
		// the other axis stays free.
		startX = CSTransform.GetX(transform);
		startY = CSTransform.GetY(transform);
		
		if(UtilValnerel.waitsForInit(gameObject))
		{
			inited = false;
		}
	}
	
	void OnInit() {
		inited = true;
	}
	
	void OnDeInit() {
		// While this is false Update skips smPlayer.update, so the phase timer gets no time.
		inited = false;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(!inited)
			return;
		
		float timeDelta = TimeEx.GameDeltaTime;
		XState cur = smPlayer.update(timeDelta);
		
		if(cur == stateMoveA)
		{
			float percent = smPlayer.getTimeInStatePercentClamped(moveATime);
			
			if(leftRight)
			{
				// Example: distance 3 and an eased value of 0.5 give startX + 1.5.
				CSTransform.SetX(transform, startX + (easeFunctionPtrA(0.0f, 1.0f, percent, 1.0f) * (distance)));
			}
			else
			{
				CSTransform.SetY(transform, startY + (easeFunctionPtrA(0.0f, 1.0f, percent, 1.0f) * (distance)));
			}
		}
		else if(cur == stateMoveB)
		{
			float percent = smPlayer.getTimeInStatePercentClamped(moveBTime);
			if(leftRight)
			{
				// Runs from start plus distance back to start as the eased value goes from 0 to 1;
				// a negative distance reverses the whole path.
				CSTransform.SetX(transform, startX + (1.0f * distance) - easeFunctionPtrB(0.0f, 1.0f, percent, 1.0f) * (distance));
			}
			else
			{
				CSTransform.SetY(transform, startY + (1.0f * distance) - easeFunctionPtrB(0.0f, 1.0f, percent, 1.0f) * (distance));
			}
		}
	}
	
	/// <summary>
	/// The state changes before a move's last frame is drawn, so each rest starts at the move's end.
	/// </summary>
	public void onNewState(XState oldState, XState newState, float timeInOldState)
	{
		if(newState == stateRestA || newState == stateRestB)
		{
			// stateRestA is the far end of the path and stateRestB is the start.
			float end = (newState == stateRestA ? distance : 0.0f);
			if(leftRight)
			{
				CSTransform.SetX(transform, startX + end);
			}
			else
			{
				CSTransform.SetY(transform, startY + end);
			}
		}
	}
	
	public GameObject getGameObject()
	{
		return gameObject;
	}
	
	public void onGameTriggerEvent(GameTriggerEvent trigger)
	{
		if(trigger.type == GameTriggerEvent.GameTrigger.Paused)
		{
			// A Paused trigger enables motion just as OnInit does.
			OnInit();
		}
	}
	
	/// <summary>
	/// Previews the far end of the path by drawing the sprite bounds there in half-transparent red,
	/// then restoring the stored transform.
	/// </summary>
	public void OnDrawGizmosSelected()
    {

		StoredTransform st = new StoredTransform(gameObject);
		
		Color c = Color.red;
		c.a = 0.5f;
		if(leftRight)
		{
			CSTransform.TranslateX(transform, distance);
		}
		else
		{
			CSTransform.TranslateY(transform, distance);
		}
		
		UtilDraw.gizmosDrawSpriteTextureBounds(gameObject, c);

		st.restore(gameObject);
	}
}
