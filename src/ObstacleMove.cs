/*
 * Moves an object in one direction by each entry of distances in turn, alternating move and rest
 * phases timed by an XStateMachine. onNewState advances moveIndex and records lastPos when each
 * move starts. Update eases the position from lastPos toward lastPos plus vecDir times the current
 * distance. With loop off, the index runs past the array and the object stops moving.
 */
using UnityEngine;

public class ObstacleMove : MonoBehaviour, IXMachineObject {
	
	public float[] distances;
	[Range(-180.0f, 180.0f)] public float direction;
	public float moveTime = 1.0f;
	public float restTime;
    public Interpolate.EaseType easeFunction;
	public bool loop = true;
	public GameObject triggerSound;
	
	private Vector2 lastPos;
	private Interpolate.Function easeFunctionPtr;
	private XMachinePlayer behavior;
	public bool inited = true;
	/// <summary>
	/// Starts at -1 so the first increment in onNewState selects entry 0.
	/// </summary>
	private int moveIndex = -1;
	
	private XStateMachine sm = new XStateMachine(null);
	private XState stateRest = new XState(null);
	private XState stateMove = new XState(null);
	
	private Vector2 vecDir = new Vector2(1.0f, 0.0f);
	
	void Start () {
		sm.setStartState(stateMove);
		behavior = new XMachinePlayer(sm, this);
		easeFunctionPtr = Interpolate.Ease(easeFunction);
		
		// Move > rest > move > rest > and so on
		stateRest.addEvent(new XEventTimeElapsed(stateMove, restTime));
		stateMove.addEvent(new XEventTimeElapsed(stateRest, moveTime));
		
		lastPos = (Vector2) transform.position;
		// Unit vector from the angle in degrees: 0 points along +X and 90 along +Y.
		vecDir = new Vector2(Mathf.Cos(direction * Mathf.Deg2Rad), Mathf.Sin(direction * Mathf.Deg2Rad));
		
		if(UtilValnerel.waitsForInit(gameObject))
		{
			inited = false;
		}
	}
	
	void OnInit() {
		inited = true;
		
		if(triggerSound != null)
		{
			Instantiate(triggerSound);
			// The sound is cleared after its first use, so only the first OnInit or Paused trigger
			// spawns it.
			triggerSound = null;
		}
	}
	
	void Update ()
	{
		float timeDelta = TimeEx.GameDeltaTime;

		if(!inited)
			return;
		
		XState cur = behavior.update(timeDelta);
		
		if(cur == stateMove && moveIndex >= 0 && moveIndex < distances.Length)
		{
			float percent = behavior.getTimeInStatePercentClamped(moveTime);
			// Example: distances {3}, direction 90 and an eased value of 1 put the object 3 units
			// above lastPos.
			Vector2 curPos = lastPos + (vecDir * (easeFunctionPtr(0.0f, 1.0f, percent, 1.0f) * distances[moveIndex]));
			transform.position = curPos;
		}
	}
	
	public void onNewState(XState oldState, XState newState, float timeInOldState)
	{		
		if(newState == stateMove)
		{
			moveIndex++;
			
			// Example: with 3 distances the index goes 0, 1, 2 and wraps to 0. Without loop it
			// reaches 3, and Update skips movement from then on.
			if(loop && moveIndex >= distances.Length)
			{
				moveIndex = 0;
			}
			
			lastPos = (Vector2) transform.position;
		}		
		// The state changes before a move's last frame is drawn, so each rest starts at the move's end.
		else if(moveIndex >= 0 && moveIndex < distances.Length)
		{
			// Every entry into rest lands here, but the snap is skipped once moveIndex is out of
			// range.
			transform.position = lastPos + vecDir * distances[moveIndex];
		}
	}
	
	public void onGameTriggerEvent(GameTriggerEvent trigger)
	{
		if(trigger.type == GameTriggerEvent.GameTrigger.Paused)
		{
			OnInit();
		}
	}
	
	public GameObject getGameObject()
	{
		return gameObject;
	}
	
	/// <summary>
	/// Exposes the player and both states so other code can query or drive this object's phase.
	/// </summary>
	public XMachinePlayer getMachine()
	{
		return behavior;
	}
	
	public XState getStateRest()
	{
		return stateRest;
	}
	
	public XState getStateMove()
	{
		return stateMove;
	}
}
