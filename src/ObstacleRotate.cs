/*
 * Turns an object about Z by each angle in rotations in turn, alternating rotate and rest phases
 * timed by an XStateMachine. onNewState advances rotateIndex and records the angle at the start of
 * each turn. Update eases from that angle by the current entry. Without loop, turning stops once
 * the index passes the end of the array.
 */
using UnityEngine;

public class ObstacleRotate : MonoBehaviour, IXMachineObject {
	
	public float[] rotations;
	public float rotateTime = 1.0f;
	public float restTime;
    public Interpolate.EaseType easeFunctionA;
	public bool loop = true;
	public GameObject triggerSound;
	
	private float lastRot;
	private Interpolate.Function easeFunctionPtrA;
	private XMachinePlayer smPlayer;
	public bool inited = true;
	/// <summary>
	/// Starts at -1 so the first increment selects entry 0.
	/// </summary>
	private int rotateIndex = -1;
	
	private XStateMachine sm = new XStateMachine(string.Empty);
	private XState rest = new XState(null);
	private XState rotate = new XState(null);
	
	void Start () {
		sm.setStartState(rotate);
		smPlayer = new XMachinePlayer(sm, this);
		easeFunctionPtrA = Interpolate.Ease(easeFunctionA);
		
		rest.addEvent(new XEventTimeElapsed(rotate, restTime));
		rotate.addEvent(new XEventTimeElapsed(rest, rotateTime));
		
		lastRot = CSTransform.GetRotZ(transform);
		
		if(UtilValnerel.waitsForInit(gameObject))
		{
			inited = false;
		}
	}
	
	void OnInit() {
		// The sound plays only when this call releases an object that was waiting, and only once,
		// since the field is cleared afterwards.
		if(!inited && triggerSound != null)
		{
			Debug.Log("PlaySoundFor: " + gameObject.name);
			Instantiate(triggerSound);
			triggerSound = null;
		}
		
		inited = true;
	}
	
	void Update ()
	{
		if(!inited)
			return;
		
		float timeDelta = TimeEx.GameDeltaTime;
		XState cur = smPlayer.update(timeDelta);
		
		if(cur == rotate && rotateIndex >= 0 && rotateIndex < rotations.Length)
		{
			float percent = smPlayer.getTimeInStatePercentClamped(rotateTime);
			// Example: lastRot 10, an entry of 90 and an eased value of 0.5 give 55 degrees.
			CSTransform.SetRotZ(transform, lastRot + easeFunctionPtrA(0.0f, 1.0f, percent, 1.0f) * rotations[rotateIndex]);
		}
	}
	
	public void onNewState(XState oldState, XState newState, float timeInOldState)
	{		
		if(newState == rotate)
		{
			rotateIndex++;
			
			if(loop && rotateIndex >= rotations.Length)
			{
				rotateIndex = 0;
			}
			
			// Each turn starts from the current Z rotation, so the entries are relative and add up
			// over the cycle.
			lastRot = CSTransform.GetRotZ(transform);
		}
		// The state changes before a turn's last frame is drawn, so each rest starts at the turn's end.
		else if(rotateIndex >= 0 && rotateIndex < rotations.Length)
		{
			CSTransform.SetRotZ(transform, lastRot + rotations[rotateIndex]);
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
			OnInit();
		}
	}
}
