/// <summary>
/// A listener's answer to a tap or swipe start: Capture keeps the gesture for it, None hands it on.
/// </summary>
public enum TouchCapture
{
	None,
	Capture
}
