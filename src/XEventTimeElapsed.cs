/*
 * Fires once the player has spent at least time seconds in the current state, unless disabled.
 */
using UnityEngine;

/**
 * Checks how long the current state is active.
 * 
 **/
public class XEventTimeElapsed:XEvent {

	private float time;
	
	private bool _enabled = true;
	
	public XEventTimeElapsed(XState next, float time):base(next) {
		this.time = time;
	}
	
	public bool enabled {
		set {
			_enabled = value;
		}
		get {
			return _enabled;
		}
	}
	
	public void setTime(float t) {
		time = t;
	}
	
	public float getTime() {
		return time;
	}

	public override bool checkCondition(XMachinePlayer player) {
		// Disabling blocks only this check; time is kept.
		return _enabled && player.TimeInState >= time;
	}
	
	
	
}
