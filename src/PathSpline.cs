/*
 * Moves along a BezierSpline as an IPath, one curve at a time, with t as the parameter inside the
 * current curve. updateCurves fetches the curves and resets to the start of the first curve.
 * walkOnPath calls it again whenever the spline's lastChangeFrame differs from the one seen last,
 * so editing the spline restarts the walk. Bezier.GetNextStep turns distance into parameter using
 * the curve's approximation values. Crossing a curve's end moves to the neighbouring curve,
 * wrapping on a looped spline and stopping at the end otherwise.
 */
using UnityEngine;

/*
* PathSpline, walks along the curves of a bezier spline
*/

public class PathSpline : IPath
{
    private BezierSpline spline;
    private BezierSplineCurve[] curves;
    private BezierSplineCurve currentCurve;
    private float t;
    private int curveIndex;
    private int splineChangeFrame;

    public PathSpline(BezierSpline spline)
    {
        this.spline = spline;
    }

    public Vector3 resetToStart()
    {
        // Resets to curve 0 at t 0.
        this.updateCurves();
        return this.spline.GetPoint(0.0f);
    }

    public Vector3 resetToEnd()
    {
        this.updateCurves();
        // With no curves the walker stays at the spline's origin, as in walkOnPath.
        if (this.currentCurve == null) return this.spline.transform.position;
        // Places the walker at the end of the last curve, so a backward walk starts from there.
        this.curveIndex = this.curves.Length - 1;
        this.t = 1.0f;
        this.currentCurve = this.curves[this.curveIndex];
        return this.spline.GetPoint(1.0f);
    }

    public Vector3 walkOnPath(bool forward, float walkDistance, out IPathWalkFeedback feedback)
    {
        // A change to the spline resets the walk to curve 0 and t 0.
        if (this.splineChangeFrame != this.spline.lastChangeFrame)
        {
            this.updateCurves();
        }

        // Covers a walker that is used before any reset call.
        if (this.curves == null)
        {
            this.updateCurves();
        }

        feedback = IPathWalkFeedback.Nothing;

        if (this.currentCurve == null)
        {
            return this.spline.transform.position;
        }

        if (forward)
        {
            // The approximation fields are passed by ref, so GetNextStep can update the curve's
            // cached values.
            float next = Bezier.GetNextStep(this.t, walkDistance, ref this.currentCurve.approxV1, ref this.currentCurve.approxV2, ref this.currentCurve.approxV3);

            // Example: if t 0.9 steps to 1.15, the walker moves to the next curve with t 0.9 - 1 =
            // -0.1, and the full step is taken again from there.
            if (next > 1.0f)
            {
                ++this.curveIndex;

                if (this.curveIndex >= this.curves.Length)
                {
                    feedback = IPathWalkFeedback.ReachedEnd;

                    if (this.spline.Loop)
                    {
                        this.curveIndex = 0;
                        this.currentCurve = this.curves[this.curveIndex];
                        this.t -= 1.0f;
                    }
                    else
                    {
                        // Without a loop the walker stays on the last curve at t 1, and the
                        // ReachedEnd feedback lets the caller turn around.
                        this.curveIndex = this.curves.Length - 1;
                        this.t = 1.0f;
                    }
                }
                else
                {
                    this.currentCurve = this.curves[this.curveIndex];
                    this.t -= 1.0f;
                }

                next = Bezier.GetNextStep(this.t, walkDistance, ref this.currentCurve.approxV1, ref this.currentCurve.approxV2, ref this.currentCurve.approxV3);
            }

            this.t = next;
            return this.spline.transform.position + this.currentCurve.GetPoint(this.t);
        }

        // Walking backward mirrors walking forward, using GetNextStepDelta as the parameter change
        // for the distance at t.
        float previous = this.t - Bezier.GetNextStepDelta(this.t, walkDistance, ref this.currentCurve.approxV1, ref this.currentCurve.approxV2, ref this.currentCurve.approxV3);

        if (previous < 0.0f)
        {
            --this.curveIndex;

            if (this.curveIndex < 0)
            {
                feedback = IPathWalkFeedback.ReachedEnd;

                if (this.spline.Loop)
                {
                    this.curveIndex = this.curves.Length - 1;
                    this.currentCurve = this.curves[this.curveIndex];
                    this.t += 1.0f;
                }
                else
                {
                    // Without a loop the walker returns to curve 0 at t 0.
                    this.curveIndex = 0;
                    this.currentCurve = this.curves[0];
                    this.t = 0.0f;
                }
            }
            else
            {
                this.currentCurve = this.curves[this.curveIndex];
                this.t += 1.0f;
            }

            previous = this.t - Bezier.GetNextStepDelta(this.t, walkDistance, ref this.currentCurve.approxV1, ref this.currentCurve.approxV2, ref this.currentCurve.approxV3);
        }

        this.t = previous;
        return this.spline.transform.position + this.currentCurve.GetPoint(this.t);
    }

    public bool isLoop()
    {
        return this.spline.Loop;
    }

    private void updateCurves()
    {
        if (this.spline == null) return;

        this.splineChangeFrame = this.spline.lastChangeFrame;
        this.curves = this.spline.getCurves();
        this.t = 0.0f;
        this.curveIndex = 0;
        // currentCurve stays null for a spline with no curves, which makes walkOnPath return the
        // spline's position.
        this.currentCurve = null;

        if (this.curves != null && this.curves.Length > 0)
        {
            this.currentCurve = this.curves[0];
        }
    }
}
