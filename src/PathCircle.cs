/*
 * Moves along an arc of a circle or ellipse described by a CircleSpline, as an IPath. The
 * parameter t runs from 0 to 1 over the covered fraction, circleFullness, starting at the angle
 * given by start in turns. walkOnPath turns a distance into a change of t using an approximate arc
 * length computed once in the constructor. Full circles wrap t, while partial arcs clamp it.
 */
using UnityEngine;

/*
* PathCircle, walks along a circle or ellipse
*/

public class PathCircle : IPath
{
    private CircleSpline circle;
    private float t;
    private float len;

    public PathCircle(CircleSpline shape)
    {
        this.circle = shape;
        // The length is taken once, so later changes to the radius or fullness are not reflected
        // in the distance-to-t conversion.
        this.len = this.getLength();
    }

    private float getLength()
    {
        if (this.circle.radiusLock || this.circle.radiusX == this.circle.radiusY)
        {
            // Example: radius 100 and a half circle give 2·100·π·0.5 ≈ 314. The floor of 1 keeps
            // the later division from blowing up.
            return Mathf.Max(1.0f, 2.0f * this.circle.radiusX * Mathf.PI * this.circle.circleFullness);
        }

        float rx = this.circle.radiusX;
        float ry = this.circle.radiusY;
        // Ellipses use the root-mean-square radius for the full round, times the covered fraction.
        return Mathf.Max(2.0f * Mathf.PI * Mathf.Sqrt((rx * rx + ry * ry) / 2.0f) * this.circle.circleFullness, 1.0f);
    }

    public Vector3 resetToStart()
    {
        float rx = this.circle.radiusX;
        // With radiusLock set, the y radius follows x.
        float ry = this.circle.radiusLock ? rx : this.circle.radiusY;
        float angle = this.circle.start * Mathf.PI * 2.0f;

        Vector3 offset = new Vector3();
        offset.x = Mathf.Cos(angle) * rx;
        offset.y = Mathf.Sin(angle) * ry;

        this.t = 0.0f;
        return this.circle.transform.position + offset;
    }

    public Vector3 resetToEnd()
    {
        float angle = this.circle.start * Mathf.PI * 2.0f + 2.0f * Mathf.PI * this.circle.circleFullness;
        float rx = this.circle.radiusX;
        float ry = this.circle.radiusLock ? rx : this.circle.radiusY;

        Vector3 offset = new Vector3();
        offset.x = Mathf.Cos(angle) * rx;
        offset.y = Mathf.Sin(angle) * ry;

        this.t = 1.0f;
        return this.circle.transform.position + offset;
    }

    public Vector3 walkOnPath(bool forward, float walkDistance, out IPathWalkFeedback feedback)
    {
        feedback = IPathWalkFeedback.Nothing;

        float rx = this.circle.radiusX;
        float ry = this.circle.radiusLock ? rx : this.circle.radiusY;

        if (forward)
        {
            // Example: with len 314, a step of 31.4 adds 0.1 to t.
            this.t += walkDistance / this.len;

            if (this.t > 1.0f)
            {
                feedback = IPathWalkFeedback.ReachedEnd;

                // Partial arcs stop at their end. A full circle keeps the leftover, so the motion
                // continues smoothly around.
                if (this.circle.circleFullness < 1.0f)
                {
                    this.t = 1.0f;
                }
                else
                {
                    this.t -= 1.0f;
                }
            }
        }
        else
        {
            this.t -= walkDistance / this.len;

            if (this.t < 0.0f)
            {
                feedback = IPathWalkFeedback.ReachedEnd;

                if (this.circle.circleFullness < 1.0f)
                {
                    this.t = 0.0f;
                }
                else
                {
                    this.t += 1.0f;
                }
            }
        }

        // t is scaled by the fullness, offset by start and then turned into radians.
        float angle = (this.circle.start + this.t * this.circle.circleFullness) * Mathf.PI * 2.0f;

        Vector3 offset = new Vector3();
        offset.x = Mathf.Cos(angle) * rx;
        offset.y = Mathf.Sin(angle) * ry;

        return this.circle.transform.position + offset;
    }

    public bool isLoop()
    {
        return this.circle.circleFullness >= 1.0f;
    }
}
