/// <summary>
/// What a step along an IPath ran into: nothing, or the end of the path (walking on wrapped or
/// stopped there).
/// </summary>
public enum IPathWalkFeedback {
	Nothing,
	ReachedEnd
}
