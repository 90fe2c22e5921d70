/// <summary>
/// The object an XMachinePlayer drives: told of every state change, with the time spent in the
/// old state (null and 0 for the start state).
/// </summary>
public interface IXMachineObject {
	void onNewState(XState oldState, XState newState, float timeInOldState);
}
