using UnityEngine;

/**
 * Activates instantly.
 * 
 * 
 **/
public class XEventInstantly:XEvent {

	public XEventInstantly(XState next):base(next) {}
	
	/// <summary>
	/// Always true, so the transition fires on the first check.
	/// </summary>
	public override bool checkCondition(XMachinePlayer player) {
		return true;
	}
	
}
