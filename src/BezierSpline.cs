using UnityEngine;

/// <summary>
/// A chain of cubic Bezier curves set in the inspector: points holds 3 per curve plus the end point
/// (start, two handles, end; each end starts the next curve), relative to this object's position.
/// Loop makes walkers wrap from the end to the start; a loop's last point is its first.
/// </summary>
public class BezierSpline : MonoBehaviour {

	public Vector3[] points = new Vector3[] { new Vector3(0, 0, 0), new Vector3(100, 0, 0), new Vector3(200, 0, 0), new Vector3(300, 0, 0) };
	public bool Loop;

	/// <summary>
	/// Frame of the last change to points; walkers reload their curves when it differs.
	/// </summary>
	public int lastChangeFrame;

	private BezierSplineCurve[] curves;
	private int curvesChangeFrame;

	/// <summary>
	/// The curves built from points, made again once lastChangeFrame moves on.
	/// </summary>
	public BezierSplineCurve[] getCurves()
	{
		if (this.curves != null && this.curvesChangeFrame == this.lastChangeFrame)
		{
			return this.curves;
		}

		int count = this.points == null ? 0 : (this.points.Length - 1) / 3;
		this.curves = new BezierSplineCurve[count];
		this.curvesChangeFrame = this.lastChangeFrame;

		for (int i = 0; i < count; ++i)
		{
			this.curves[i] = new BezierSplineCurve(this.points[i * 3], this.points[i * 3 + 1], this.points[i * 3 + 2], this.points[i * 3 + 3]);
		}

		return this.curves;
	}

	/// <summary>
	/// World position at t from 0 to 1 over the whole spline, each curve taking an even share of t.
	/// </summary>
	public Vector3 GetPoint(float t)
	{
		BezierSplineCurve[] curves = this.getCurves();

		if (curves.Length == 0)
		{
			return this.transform.position;
		}

		t = Mathf.Clamp01(t) * curves.Length;
		int i = Mathf.Min((int)t, curves.Length - 1);

		return this.transform.position + curves[i].GetPoint(t - i);
	}
}
