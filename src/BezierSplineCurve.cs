using UnityEngine;

/// <summary>
/// One cubic segment of a BezierSpline; points are relative to the spline's position.
/// approxV1..approxV3 give the curve's length walked from t = 0 as a cubic in t,
/// s(t) = approxV1 t + approxV2 t^2 + approxV3 t^3, fitted through the lengths measured at t = 1/3,
/// 2/3 and 1; Bezier.GetNextStep turns walked distance into t with them.
/// </summary>
public class BezierSplineCurve {

	public Vector3 p0;
	public Vector3 p1;
	public Vector3 p2;
	public Vector3 p3;

	public float approxV1;
	public float approxV2;
	public float approxV3;

	const int samples = 48;

	public BezierSplineCurve(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
	{
		this.p0 = p0;
		this.p1 = p1;
		this.p2 = p2;
		this.p3 = p3;

		float s1 = this.getLength(0.0f, 1.0f / 3.0f);
		float s2 = s1 + this.getLength(1.0f / 3.0f, 2.0f / 3.0f);
		float s3 = s2 + this.getLength(2.0f / 3.0f, 1.0f);

		// The cubic through (1/3, s1), (2/3, s2) and (1, s3).
		this.approxV1 = 9.0f * s1 - 4.5f * s2 + s3;
		this.approxV2 = (27.0f * s1 - s3 - 8.0f * this.approxV1) * 0.5f;
		this.approxV3 = 27.0f * s1 - 9.0f * this.approxV1 - 3.0f * this.approxV2;
	}

	/// <summary>
	/// B(t) = (1-t)^3 p0 + 3(1-t)^2 t p1 + 3(1-t) t^2 p2 + t^3 p3, with t held to 0..1.
	/// </summary>
	public Vector3 GetPoint(float t)
	{
		t = Mathf.Clamp01(t);
		float u = 1.0f - t;
		return u * u * u * this.p0 + 3.0f * u * u * t * this.p1 + 3.0f * u * t * t * this.p2 + t * t * t * this.p3;
	}

	float getLength(float from, float to)
	{
		float length = 0.0f;
		Vector3 last = this.GetPoint(from);

		for (int i = 1; i <= samples / 3; ++i)
		{
			Vector3 p = this.GetPoint(from + (to - from) * i / (samples / 3));
			length += (p - last).magnitude;
			last = p;
		}

		return length;
	}
}
