/// <summary>
/// A tutorial section's state; Active comes first, so it is the default.
/// </summary>
public enum TutorialSectionState {
	Active,
	Exiting,
	Done
}
