// Hidden comes first, so a new element starts hidden.
public enum TutorialElementState {
	Hidden,
	SlideIn,
	Visible,
	SlideOut
}
