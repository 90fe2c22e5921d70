using System;
using UnityEngine;

/// <summary>
/// Easing from start to end by the progress t (0..1), after Robert Penner's equations.
/// </summary>
public class Interpolate2 {

	const float backOvershoot = 1.70158f;

	public static float Linear(float start, float end, float t) {
		return start + (end - start) * t;
	}

	public static float SineEaseIn(float start, float end, float t) {
		return start + (end - start) * (1 - Mathf.Cos(t * (Mathf.PI / 2)));
	}

	public static float SineEaseOut(float start, float end, float t) {
		return start + (end - start) * Mathf.Sin(t * (Mathf.PI / 2));
	}

	public static float CubicEaseIn(float start, float end, float t) {
		return start + (end - start) * t * t * t;
	}

	public static float CubicEaseOut(float start, float end, float t) {
		t -= 1;
		return start + (end - start) * (t * t * t + 1);
	}

	// Pulls back below start before moving to end.
	public static float BackEaseIn(float start, float end, float t) {
		return start + (end - start) * t * t * ((backOvershoot + 1) * t - backOvershoot);
	}

	// Overshoots end, then settles on it.
	public static float BackEaseOut(float start, float end, float t) {
		t -= 1;
		return start + (end - start) * (t * t * ((backOvershoot + 1) * t + backOvershoot) + 1);
	}

	// Overshoots end and swings around it, settling on end.
	public static float ElasticEaseOut(float start, float end, float t) {
		if (t == 0) {
			return start;
		}
		if (t == 1) {
			return end;
		}
		float period = 0.3f;
		float s = period / 4;
		return start + (end - start) * ((float)Math.Pow(2, -10 * t) * Mathf.Sin((t - s) * (2 * Mathf.PI) / period) + 1);
	}
}
