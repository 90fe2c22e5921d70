using UnityEngine;
using System;

/**
 * XEvent.
 * 
 * Condition: All frames, as long as the trigger is enabled.
 * The first frame the event is called, the property enabled is set to false.
 * 
 * To trigger a XEventTrigger, simply set the enabled flag to true,
 * the global xMachine (c.f XMachinePlayer) must call any event, to check the events condition.
 **/
[Serializable()]
public class XEventTrigger : XEvent {
	
	
	public bool enabled;
	
	public XEventTrigger(XState next):base(next) { }
	
	/// <summary>
	/// Reading the condition consumes it. A trigger that was set yields true for exactly one check.
	/// </summary>
	public override bool checkCondition(XMachinePlayer player) {
		bool result = enabled;
		enabled = false;
		return result;
	}
}
