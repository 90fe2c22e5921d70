using UnityEngine;

/// <summary>
/// Walking a cubic Bezier curve by distance. v1..v3 are the curve's length from t = 0 as a cubic in
/// t, s(t) = v1 t + v2 t^2 + v3 t^3 (BezierSplineCurve.approxV1..3); before 0 and past 1 the speed at
/// that end goes on.
/// </summary>
public static class Bezier {

	/// <summary>
	/// The t reached after walking walkDistance forward from t; over 1 once the curve is left.
	/// </summary>
	public static float GetNextStep(float t, float walkDistance, ref float v1, ref float v2, ref float v3)
	{
		return t + GetNextStepDelta(t, walkDistance, ref v1, ref v2, ref v3);
	}

	/// <summary>
	/// How much t grows when walking walkDistance forward from t.
	/// </summary>
	public static float GetNextStepDelta(float t, float walkDistance, ref float v1, ref float v2, ref float v3)
	{
		float length = v1 + v2 + v3;

		// A curve of no length is left at once.
		if (length <= 0.0f)
		{
			return Mathf.Max(1.0f - t, 0.0f) + 0.001f;
		}

		float target = arc(t, v1, v2, v3, length) + walkDistance;
		float next = t + walkDistance / speed(t, v1, v2, v3, length);

		// Newton steps on s(next) = s(t) + walkDistance.
		for (int i = 0; i < 6; ++i)
		{
			next -= (arc(next, v1, v2, v3, length) - target) / speed(next, v1, v2, v3, length);
		}

		return Mathf.Max(next - t, 0.0f);
	}

	static float arc(float t, float v1, float v2, float v3, float length)
	{
		if (t < 0.0f)
		{
			return t * speed(0.0f, v1, v2, v3, length);
		}
		if (t > 1.0f)
		{
			return length + (t - 1.0f) * speed(1.0f, v1, v2, v3, length);
		}
		return ((v3 * t + v2) * t + v1) * t;
	}

	/// <summary>
	/// ds/dt, held above a twentieth of the length so a nearly still stretch cannot stall a walker.
	/// </summary>
	static float speed(float t, float v1, float v2, float v3, float length)
	{
		t = Mathf.Clamp01(t);
		return Mathf.Max(v1 + 2.0f * v2 * t + 3.0f * v3 * t * t, length * 0.05f);
	}
}
