using UnityEngine;

/// <summary>
/// A path a PathWalker walks on by distance; every position returned is in world space.
/// </summary>
public interface IPath {
	Vector3 resetToStart();
	Vector3 resetToEnd();
	Vector3 walkOnPath(bool forward, float walkDistance, out IPathWalkFeedback feedback);
	bool isLoop();
}
