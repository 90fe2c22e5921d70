using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The global touch detection. Each frame it reads the pointer (mouse, or the first touch where the
/// engine turns touches into mouse input), converts it to world coordinates through the main camera
/// and hands it to its listeners, highest priority first:
/// - every listener gets onTouchStart / onTouchUpdate / onTouchEnd;
/// - once the pointer has moved swipeThreshold pixels, the swipe start (the press point) is offered
///   until a listener captures it; the capturing listener alone then gets the updates and the end.
///   Without a capture, every listener gets them;
/// - a release that never became a swipe is a tap, offered until a listener captures it, and sent to
///   the whole scene as "OnGlobalScreenClick".
/// </summary>
public class TouchDetection : MonoBehaviour
{
	private static TouchDetection instance;

	// Screen pixels the pointer must move before a press counts as a swipe.
	private const float swipeThreshold = 10.0f;

	private List<ITouchable> listeners = new List<ITouchable>();

	private bool pressed = false;
	private bool swiping = false;
	private Vector2 pressScreenPosition;
	private Vector2 pressWorldPosition;
	private List<ITouchable> swipeListeners = new List<ITouchable>();

	/// <summary>
	/// Returns the scene's touch detection, creating one on a new object when none exists.
	/// </summary>
	public static TouchDetection getTouchDetection() {
		if (!instance) {
			instance = FindObjectOfType<TouchDetection>();
		}
		if (!instance) {
			GameObject tobj = new GameObject("_touchDetection");
			instance = tobj.AddComponent<TouchDetection>();
		}
		return instance;
	}

	public void addListener(ITouchable listener) {
		if (listener == null || listeners.Contains(listener)) {
			return;
		}
		listeners.Add(listener);
	}

	public void removeListener(ITouchable listener) {
		listeners.Remove(listener);
		swipeListeners.Remove(listener);
	}

	/// <summary>
	/// The listeners still alive, highest priority first; equal priorities keep their order of
	/// registration.
	/// </summary>
	private List<ITouchable> sortedListeners() {
		listeners.RemoveAll(l => (l as Object) == null);
		List<ITouchable> sorted = new List<ITouchable>(listeners);
		for (int i = 1; i < sorted.Count; i++) {
			ITouchable l = sorted[i];
			int j = i - 1;
			while (j >= 0 && sorted[j].getTouchPriority() < l.getTouchPriority()) {
				sorted[j + 1] = sorted[j];
				j--;
			}
			sorted[j + 1] = l;
		}
		return sorted;
	}

	private static bool alive(ITouchable listener) {
		return (listener as Object) != null;
	}

	private Vector2 toWorld(Vector3 screenPosition) {
		Camera cam = Camera.main;
		if (cam == null) {
			return screenPosition;
		}
		return cam.ScreenToWorldPoint(screenPosition);
	}

	void Update() {
		Vector3 screenPosition = Input.mousePosition;
		Vector2 worldPosition = toWorld(screenPosition);

		if (Input.GetMouseButtonDown(0)) {
			pressed = true;
			swiping = false;
			pressScreenPosition = screenPosition;
			pressWorldPosition = worldPosition;
			foreach (ITouchable l in sortedListeners()) {
				if (alive(l)) l.onTouchStart(worldPosition);
			}
			return;
		}
		if (!pressed) {
			return;
		}

		if (Input.GetMouseButton(0)) {
			foreach (ITouchable l in sortedListeners()) {
				if (alive(l)) l.onTouchUpdate(worldPosition);
			}
			if (!swiping && ((Vector2)screenPosition - pressScreenPosition).magnitude >= swipeThreshold) {
				swiping = true;
				startSwipe();
			}
			if (swiping) {
				foreach (ITouchable l in swipeListeners.ToArray()) {
					if (alive(l)) l.onTouchSwipeUpdate(worldPosition);
				}
			}
			return;
		}

		// released
		pressed = false;
		if (swiping) {
			swiping = false;
			foreach (ITouchable l in swipeListeners.ToArray()) {
				if (alive(l)) l.onTouchSwipeEnd(worldPosition);
			}
			swipeListeners.Clear();
		} else {
			foreach (ITouchable l in sortedListeners()) {
				if (alive(l) && l.onTouchTap(pressWorldPosition) == TouchCapture.Capture) {
					break;
				}
			}
			UtilEngine.BroadcastAll("OnGlobalScreenClick");
		}
		foreach (ITouchable l in sortedListeners()) {
			if (alive(l)) l.onTouchEnd(worldPosition);
		}
	}

	private void startSwipe() {
		swipeListeners.Clear();
		List<ITouchable> sorted = sortedListeners();
		foreach (ITouchable l in sorted) {
			if (alive(l) && l.onTouchSwipeStart(pressWorldPosition) == TouchCapture.Capture) {
				swipeListeners.Add(l);
				return;
			}
		}
		swipeListeners.AddRange(sorted);
	}
}
