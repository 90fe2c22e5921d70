/*
 * Plays a list of move steps in turn, cycling through them with a two-state machine. Each step has
 * its own distance, direction, rotation, duration, rest, ease and optional sound. The phase
 * switches are named triggers: Update sets "stop" when a step's duration has run out and "move"
 * when its rest has run out. onNewState advances the step index, records the starting position and
 * rotation, and spawns the step's sound.
 */
using UnityEngine;


[System.Serializable]
public class InternMoveStep
{
	public float distance;
	public float rotation;
	public float direction;
	public float duration;
	public float rest;
	public Interpolate.EaseType ease;
	
	/// <summary>
	/// Built by start() from ease and direction and not saved with the object, so start() must run
	/// before these fields are read.
	/// </summary>
	[System.NonSerializedAttribute] public Interpolate.Function easeFunc;
	[System.NonSerializedAttribute] public Vector2 vecDir;
	
	/// <summary>
	/// Index into ObstacleMoveAll.moveSounds; -1 or any out-of-range index plays nothing.
	/// </summary>
	public int moveSoundIndex = -1;
	
	public void start()
	{
		easeFunc = Interpolate.Ease(ease);
		vecDir = new Vector2(Mathf.Cos(direction * Mathf.Deg2Rad), Mathf.Sin(direction * Mathf.Deg2Rad));
	}
}


public class ObstacleMoveAll : MonoBehaviour, IXMachineObject {
	
	public InternMoveStep[] steps;
	public GameObject[] moveSounds;
	
	
	public bool loop = true;
	
	
	private Vector2 fromPos;
	private float fromRot;
	private XMachinePlayer behavior;
	public bool inited = true;
	private int moveIndex = -1;
	
	private XStateMachine machine = new XStateMachine(null);
	private XState stateRest = new XState(null);
	private XState stateMove = new XState(null);
	
	private Vector2 vecDir = new Vector2(1.0f, 0.0f);
	
	void Start () {
		// Prepares each step's ease function and direction vector before Update reads them.
		for(int i=0;i<steps.Length;i++)
		{
			steps[i].start();
		}
		
		fromPos = (Vector2) transform.position;
		fromRot = CSTransform.GetRotZ(transform);
		machine.setStartState(stateMove);
		behavior = new XMachinePlayer(machine, this);
				
		// These trigger names must match the strings passed to setTrigger in Update.
		machine.connectTrigger(stateRest, stateMove, "move");
		machine.connectTrigger(stateMove, stateRest, "stop");
		
		if(UtilValnerel.waitsForInit(gameObject))
		{
			inited = false;
		}
	}
	
	void OnInit() {
		inited = true;
	}
	
	public void onNewState(XState oldState, XState newState, float timeInOldState)
	{
		if(newState == stateMove)
		{
			moveIndex++;
			
			if(loop && moveIndex >= steps.Length)
			{
				moveIndex = 0;
			}
			
			// Taken from the current transform, so each step continues from where the last one
			// ended, not from the object's first position.
			fromPos = (Vector2) transform.position;
			fromRot = CSTransform.GetRotZ(transform);
			
			if(moveIndex >= 0 && moveIndex < steps.Length)
			{
				if(steps[moveIndex].moveSoundIndex >= 0 && steps[moveIndex].moveSoundIndex < moveSounds.Length)
				{
					Instantiate(moveSounds[steps[moveIndex].moveSoundIndex]);
				}
			}
		}		
	}
	
	void Update ()
	{
		if(!inited)
			return;
		
		float timeDelta = TimeEx.GameDeltaTime;
		XState cur = behavior.update(timeDelta);
		
		if(cur == stateMove)
		{
			if(moveIndex >= 0 && moveIndex < steps.Length)
			{
				InternMoveStep step = steps[moveIndex];
				
				float percent = behavior.getTimeInStatePercentClamped(step.duration);
				// Reaching the full duration sends "stop" but still draws the step's end pose on
				// this frame.
				if(percent >= 1.0f)
				{
					percent = 1.0f;	
					behavior.setTrigger("stop");
				}
				
				percent = step.easeFunc(0.0f, 1.0f, percent, 1.0f);
				
				// Rotation and position share one eased fraction. Example: distance 4, rotation 90
				// and an eased value of 0.5 give 2 units along vecDir and 45 degrees past fromRot.
				float curRot = fromRot + percent * step.rotation;
				Vector2 curPos = fromPos + (step.vecDir * percent * step.distance);
				
				CSTransform.SetRotZ(transform, curRot);
				transform.position = curPos;
			}
		}
		else if(cur == stateRest)
		{
			// Uses the rest time of the step that just finished, since moveIndex advances only on
			// entering stateMove.
			InternMoveStep step = steps[moveIndex];
			
			float percent = behavior.getTimeInStatePercentClamped(step.rest);
			if(percent >= 1.0f)
			{
				behavior.setTrigger("move");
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
			OnInit();
		}
	}
}
