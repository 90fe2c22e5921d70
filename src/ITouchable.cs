using UnityEngine;

/// <summary>
/// A listener of the global TouchDetection. All positions are world positions.
/// </summary>
public interface ITouchable
{
	TouchCapture onTouchTap(Vector2 worldInputPosition);
	TouchCapture onTouchSwipeStart(Vector2 worldInputPosition);
	void onTouchSwipeUpdate(Vector2 worldInputPosition);
	void onTouchSwipeEnd(Vector2 worldInputPosition);

	void onTouchStart(Vector2 worldInputPosition);
	void onTouchUpdate(Vector2 worldInputPosition);
	void onTouchEnd(Vector2 worldInputPosition);

	// Higher priorities are asked first.
	int getTouchPriority();
}
