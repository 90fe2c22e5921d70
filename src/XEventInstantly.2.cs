using UnityEngine;

public class XEventInstantly :XEvent {
	
	/// <summary>
	/// Fires on the first update the owning state is checked.
	/// </summary>
	public XEventInstantly(XState next) : base(next) {
	}

	/// <summary>
	/// IMMEDIATELY return true
	/// </summary>
	public override bool checkCondition(XMachinePlayer player) {
		return true;
	}
}
