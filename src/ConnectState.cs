/// <summary>
/// Sign-in state of the game service. None is the state before the first connect, and the
/// menu's label starts from it.
/// </summary>
public enum ConnectState {
	None,
	ConnectingInProgress,
	Connected,
	Failed
}
