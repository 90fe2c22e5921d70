/*
 * Ease turns an EaseType into a Function delegate, so the choice can be kept as an enum and the
 * curve called later. Every curve first maps elapsed time through progress, which holds it at 1
 * past the duration. The in-out curves double that progress and split at 1 into an easing-in half
 * and an easing-out half. Curves without an EaseType entry are reached only by direct calls.
 */
using System;
using UnityEngine;

/// <summary>
/// Easing functions (Robert Penner's equations): each returns start plus the eased part of
/// distance after elapsedTime of duration. Past the duration the end value is held.
/// </summary>
public class Interpolate {

	public delegate float Function(float start, float distance, float elapsedTime, float duration);

	// Linear is first, so an ease field left unset is linear.
	public enum EaseType {
		Linear,
		EaseInSine,
		EaseInExpo,
		EaseInOutCirc,
		EaseInOutElastic
	}

	public static Function Ease(EaseType type) {
		switch (type) {
		case EaseType.EaseInSine:
			return EaseInSine;
		case EaseType.EaseInExpo:
			return EaseInExpo;
		case EaseType.EaseInOutCirc:
			return EaseInOutCirc;
		case EaseType.EaseInOutElastic:
			return ElasticEaseInOut;
		// Linear and any unlisted value end here.
		default:
			return Linear;
		}
	}

	// Elapsed time as a fraction of duration, 1 once the duration has passed.
	static float progress(float elapsedTime, float duration) {
		// E.g. elapsed 0.5 of duration 2 gives 0.25; elapsed 3 gives 1.
		return (elapsedTime > duration) ? 1.0f : elapsedTime / duration;
	}

	public static float Linear(float start, float distance, float elapsedTime, float duration) {
		float t = progress(elapsedTime, duration);
		return distance * t + start;
	}

	public static float EaseInQuad(float start, float distance, float elapsedTime, float duration) {
		float t = progress(elapsedTime, duration);
		return distance * t * t + start;
	}

	public static float EaseInOutQuad(float start, float distance, float elapsedTime, float duration) {
		float t = 2 * progress(elapsedTime, duration);
		if (t < 1) {
			return distance / 2 * t * t + start;
		}
		t--;
		// At progress 1, t is 1 here: 1*(1-2)-1 = -2, and -distance/2 * -2 gives start + distance.
		return -distance / 2 * (t * (t - 2) - 1) + start;
	}

	/// <summary>
	/// With the default duration of 1, elapsedTime is the progress itself.
	/// </summary>
	public static float EaseInSine(float start, float distance, float elapsedTime, float duration = 1) {
		float t = progress(elapsedTime, duration);
		return -distance * Mathf.Cos(t * (Mathf.PI / 2)) + distance + start;
	}

	public static float EaseOutSine(float start, float distance, float elapsedTime, float duration) {
		float t = progress(elapsedTime, duration);
		return distance * Mathf.Sin(t * (Mathf.PI / 2)) + start;
	}

	public static float EaseInOutSine(float start, float distance, float elapsedTime, float duration) {
		float t = progress(elapsedTime, duration);
		return -distance / 2 * (Mathf.Cos(Mathf.PI * t) - 1) + start;
	}

	public static float EaseInExpo(float start, float distance, float elapsedTime, float duration = 1) {
		float t = progress(elapsedTime, duration);
		// 2^(10*(0-1)) is about 0.001, not 0, so the start is returned exactly here.
		if (t == 0) {
			return start;
		}
		return distance * (float)Math.Pow(2, 10 * (t - 1)) + start;
	}

	public static float EaseInCirc(float start, float distance, float elapsedTime, float duration) {
		float t = progress(elapsedTime, duration);
		return -distance * (Mathf.Sqrt(1 - t * t) - 1) + start;
	}

	public static float EaseOutCirc(float start, float distance, float elapsedTime, float duration) {
		float t = progress(elapsedTime, duration) - 1;
		return distance * Mathf.Sqrt(1 - t * t) + start;
	}

	public static float EaseInOutCirc(float start, float distance, float elapsedTime, float duration) {
		float t = 2 * progress(elapsedTime, duration);
		if (t < 1) {
			return -distance / 2 * (Mathf.Sqrt(1 - t * t) - 1) + start;
		}
		// Shifting to -1..0 lets sqrt(1 - t*t) rise from 0 to 1; at the end it gives start +
		// distance.
		t -= 2;
		return distance / 2 * (Mathf.Sqrt(1 - t * t) + 1) + start;
	}

	/// <summary>
	/// Swings around start, then overshoots and settles on start + distance.
	/// </summary>
	public static float ElasticEaseInOut(float start, float distance, float elapsedTime, float duration) {
		float t = 2 * progress(elapsedTime, duration);
		// The exponential terms never reach 0 or 1 exactly, so both ends are returned as they are.
		if (t == 0) {
			return start;
		}
		if (t == 2) {
			return start + distance;
		}
		float period = 0.3f * 1.5f;
		// The quarter-period shift puts the sine at -1 at the midpoint, where both branches give
		// start + distance/2.
		float s = period / 4;
		t -= 1;
		if (t < 0) {
			return -0.5f * (distance * (float)Math.Pow(2, 10 * t) * Mathf.Sin((t - s) * (2 * Mathf.PI) / period)) + start;
		}
		return distance * (float)Math.Pow(2, -10 * t) * Mathf.Sin((t - s) * (2 * Mathf.PI) / period) * 0.5f + distance + start;
	}
}
