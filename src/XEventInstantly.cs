/*
 * A transition to its next state whose condition always holds.
 */
using UnityEngine;

/**
 * Activates instantly.
 * 
 * 
 **/
public class XEventInstantly:XEvent {

	public XEventInstantly(XState next):base(next) {}
	
	public override bool checkCondition(XMachinePlayer player) {
		return true;
	}
	
}
