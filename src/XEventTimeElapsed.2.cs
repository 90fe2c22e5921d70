using UnityEngine;

public class XEventTimeElapsed : XEvent {
	private float waitFor;

	public XEventTimeElapsed(XState next, float passesFor) : base(next) {
		waitFor = passesFor;
	}

	public override bool checkCondition(XMachinePlayer player) {
		// Compares against the player's accumulated seconds, which reset to zero on every state
		// change.
		return player.TimeInState >= waitFor;
	}
}
