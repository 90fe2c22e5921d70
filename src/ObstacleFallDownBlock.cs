/*
 * Drives a block that eases down by distance, rests, eases back up and rests, in a loop run by
 * time-elapsed events on an XStateMachine. While it moves down, touching a collider tagged
 * MagicWay stops the fall: the block rests where it is, then eases from that height back to its
 * start and rejoins the loop at the upper rest. Update reads the current state and sets Y relative
 * to startY. onNewState snaps the block to the end of each move and records where a stopped fall
 * ended. Touching the player object sets its life to 0.
 */
using UnityEngine;


[RequireComponent(typeof(DetectValnerel))]
public class ObstacleFallDownBlock : MonoBehaviour, IXMachineObject
{
	public float moveDownTime = 1.0f;
	public float moveUpTime = 1.0f;
	public float distance;
	public float restTime;
    public Interpolate.EaseType easeFunctionDown = Interpolate.EaseType.EaseInExpo;
    public Interpolate.EaseType easeFunctionUp = Interpolate.EaseType.EaseInSine;
	
	private Interpolate.Function easeFunctionPtrDown;
	private Interpolate.Function easeFunctionPtrUp;
	private float moved;
	private float startY;
	
	/// <summary>
	/// Offset from startY at the moment a fall was stopped, which is negative when the block had
	/// already moved down.
	/// </summary>
	float afterBounceDistance;
	
	private XStateMachine sm = new XStateMachine(string.Empty);
	private XState stateMoveDown = new XState(null);
	private XState stateRestDown = new XState(null);
	private XState stateMoveUp = new XState(null);
	private XState stateRestUp = new XState(null);
	
	private XState stateRestAfterBounce = new XState(null);
	private XState stateMoveUpAfterBounce = new XState(null);
	
	private XMachinePlayer smPlayer;
	private XEventTrigger collisionTrigger;
	private XEventTrigger upAfterBounceTrigger;
	
	/// <summary>
	/// Set false in Start only when UtilValnerel.waitsForInit reports that this object waits;
	/// Update does nothing until OnInit or a Paused trigger sets it back.
	/// </summary>
	public bool inited = true;
	
	void Start ()
	{
		easeFunctionPtrDown = Interpolate.Ease(easeFunctionDown);
		easeFunctionPtrUp = Interpolate.Ease(easeFunctionUp);
		
		stateMoveDown.addEvent(new XEventTimeElapsed(stateRestDown, moveDownTime));
		stateRestDown.addEvent(new XEventTimeElapsed(stateMoveUp, restTime));
		stateMoveUp.addEvent(new XEventTimeElapsed(stateRestUp, moveUpTime));
		stateRestUp.addEvent(new XEventTimeElapsed(stateMoveDown, restTime));
		
		// Only stateMoveDown holds this trigger, and onNewState clears it on every state change,
		// so a MagicWay hit outside a fall is dropped at the next change.
		collisionTrigger = new XEventTrigger(stateRestAfterBounce);
		stateMoveDown.addEvent(collisionTrigger);
		
		stateRestAfterBounce.addEvent(new XEventTimeElapsed(stateMoveUpAfterBounce, restTime));
		// The climb after a stop has no time event of its own; Update enables this trigger once
		// the climb reaches 100 %, which leads into stateRestUp.
		upAfterBounceTrigger = new XEventTrigger(stateRestUp);
		stateMoveUpAfterBounce.addEvent(upAfterBounceTrigger);
		
		sm.setStartState(stateMoveDown);
		smPlayer = new XMachinePlayer(sm, this);
		startY = CSTransform.GetY(transform);
		
		if(UtilValnerel.waitsForInit(gameObject))
		{
			inited = false;
		}
	}
	
	void OnInit() {
		inited = true;
	}
	
	void Update ()
	{
		if(!inited)
			return;
		
		float timeDelta = TimeEx.GameDeltaTime;
		XState cur = smPlayer.update(timeDelta);
		
		if(cur == stateMoveDown)
		{
			float percent = smPlayer.getTimeInStatePercentClamped(moveDownTime);
			// At percent 1 the eased value is 1, so Y is startY - distance. For example, a
			// distance of 2 ends 2 units below the start.
			CSTransform.SetY(transform, startY + easeFunctionPtrDown(0.0f, 1.0f, percent, 1.0f) * -distance);
		}
		else if(cur == stateMoveUp)
		{
			float percent = smPlayer.getTimeInStatePercentClamped(moveUpTime);
			// Starts at startY - distance and returns to startY as the eased value goes from 0 to
			// 1.
			CSTransform.SetY(transform, startY + -distance - easeFunctionPtrUp(0.0f, 1.0f, percent, 1.0f) * -distance);
		}
		else if(cur == stateMoveUpAfterBounce)
		{
			float percent = smPlayer.getTimeInStatePercentClamped(moveUpTime);
			// Example: a fall stopped 0.8 below the start gives afterBounceDistance -0.8, so Y
			// goes from startY - 0.8 at percent 0 to startY at 1. The climb reuses moveUpTime.
			CSTransform.SetY(transform, startY + afterBounceDistance - easeFunctionPtrUp(0.0f, 1.0f, percent, 1.0f) * afterBounceDistance);
			
			if(percent >= 1.0f)
			{
				upAfterBounceTrigger.enabled = true;
			}
		}
	}
	
	public void OnTriggerEnter2D(Collider2D col)
    {
		if(col.gameObject.CompareTag("MagicWay"))
		{
			collisionTrigger.enabled = true;
		}
    }
	
	public void collisionWithValnerelObject(GameObject valnerel)
	{
		ValnerelController valnerelController = valnerel.GetComponent<ValnerelController>();
		valnerelController.life = 0;
	}
	
	
	public void onNewState(XState oldState, XState newState, float timeInOldState)
	{
		collisionTrigger.enabled = false;
		if(newState == stateRestAfterBounce)
		{
			// Read before any snap, so it holds the height where the fall actually stopped.
			afterBounceDistance = CSTransform.GetY(transform) - startY;
		}
		// The state changes before a move's last frame is drawn, so each rest starts at the move's end.
		else if(newState == stateRestDown)
		{
			CSTransform.SetY(transform, startY - distance);
		}
		else if(newState == stateRestUp)
		{
			CSTransform.SetY(transform, startY);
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
	
	public void OnDrawGizmosSelected()
    {
		// Previews the lowest point by moving the transform down by distance, drawing the sprite
		// bounds there in half-transparent red, then restoring the stored transform.
		StoredTransform st = new StoredTransform(gameObject);
		
		Color c = Color.red;
		c.a = 0.5f;
		
		CSTransform.TranslateY(transform, -distance);
		UtilDraw.gizmosDrawSpriteTextureBounds(gameObject, c);

		st.restore(gameObject);
	}
}
