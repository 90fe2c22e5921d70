/*
 * Stores a drawn path as a list of LinePoints whose section lengths are kept between a minimum and
 * a maximum, with allLength equal to the sum of their len values. Input arrives through
 * appendPointUsingAvoidanceArea, which can bend samples out of a circle before passing them to
 * appendPoint, where long moves are split and short ones merged or dropped.
 * reduceLengthsFromOrigin and reduceLengthsFromEnd trim length off either end, sliding the new end
 * point along its segment. updateVertices turns the points into vertex pairs with mitered joins,
 * and drawWithDebugLines draws the same outline with debug lines.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MagicPathLine
{
    /// <summary>
    /// Stored squared so distance checks need no square root.
    /// </summary>
    private float minLenForSectionSquared;
    private float maxLenForSection;

    /// <summary>
    /// Sum of every point's len; the first point's len is 0, so this is the polyline's length.
    /// </summary>
    private float allLength = 0;
    /// <summary>
    /// Last step dropped as too short by appendPoint, kept only for debug drawing.
    /// </summary>
    private Vector2 ignoredLineStart;
    private Vector2 ignoredLineEnd;
    private Vector2[] vertices;

    /// <summary>
    /// Previous raw input position, before avoidance; numAvoidanceAddPointCalls counts accepted
    /// inputs, with 0 meaning none yet.
    /// </summary>
    private Vector2 avoidanceLastPos;
    private int numAvoidanceAddPointCalls = 0;

    private List<LinePoint> linePoints = new List<LinePoint>();

    /// <summary>
    /// Last X offset passed to setOverallOffsetX, so only the change is applied to the points.
    /// </summary>
    private float overallOffsetX;

    public MagicPathLine(float minSectionLen, float maxSectionLen)
    {
        minLenForSectionSquared = minSectionLen * minSectionLen;
        maxLenForSection = maxSectionLen;
    }

    /// <summary>
    /// Resets the avoidance state too, so the next input starts a new line; the ignored-line debug
    /// pair is left as is.
    /// </summary>
    public void clear()
    {
        linePoints.Clear();
        allLength = 0;
        numAvoidanceAddPointCalls = 0;
        overallOffsetX = 0;
        avoidanceLastPos.Set(0,0);
    }

    public List<LinePoint> getSwipeList()
    {
        return linePoints;
    }

    public void getLastIgnoredLine(out Vector2 start, out Vector2 end)
    {
        start = this.ignoredLineStart;
        end = this.ignoredLineEnd;
    }

    public float getAllLength()
    {
        return allLength;
    }

    /// <summary>
    /// Leaves pos alone outside the radius; inside, pushes it away from the center by power, scaled
    /// from full at the center to zero at the rim. With radius 30 and power 30, a point 10 from the
    /// center moves 20 further out, ending 30 away. A point exactly at the center has a zero
    /// direction, which Unity normalizes to zero, so it stays put.
    /// </summary>
    private Vector2 calculateAvoidance(ref Vector2 pos, Vector2 avoidanceAreaCenter, float avoidanceRadius, float avoidancePower)
    {
        var diff = pos - avoidanceAreaCenter;
        var avoidanceRadiusSq = avoidanceRadius * avoidanceRadius;
        var diffMagSq = diff.sqrMagnitude;
        if (diffMagSq > avoidanceRadiusSq)
        {
            return pos;
        }

        var diffMag = Mathf.Sqrt(diffMagSq);
        return pos + diff.normalized * avoidancePower * (1 - Mathf.Clamp01(diffMag / avoidanceRadius));
    }

    /// <summary>
    /// Shifts every point and the last input position by the change in X since the previous call.
    /// After clear the stored offset is 0, but the list is then empty, so only avoidanceLastPos
    /// moves and the next first input overwrites it.
    /// </summary>
    public void setOverallOffsetX(float v)
    {
        var deltaX = v - overallOffsetX;
        for (int j = linePoints.Count - 1; j >= 0; j--)
        {
            var lp = linePoints[j];
            lp.pos.x += deltaX;
            linePoints[j] = lp;
        }
        avoidanceLastPos = new Vector2(avoidanceLastPos.x + deltaX, avoidanceLastPos.y);
        overallOffsetX = v;
    }


    public void appendPointUsingAvoidanceArea(Vector2 pos, float size, Vector2 avoidanceAreaCenter, float avoidanceRadius, float avoidancePower)
    {
        // The first input only records the start; it is appended with the next accepted input, so
        // the segment between them can be tested against the circle.
        if (numAvoidanceAddPointCalls == 0)
        {
            avoidanceLastPos = pos;
            numAvoidanceAddPointCalls++;
            return;
        }

        var avoidDelta = pos - avoidanceLastPos;
        // Moves shorter than sqrt(2) are ignored without advancing avoidanceLastPos, so small
        // moves add up until one passes.
        if (avoidDelta.sqrMagnitude < 2)
        {
            return;
        }

        var circleIntersectsOrEnclosesSegment = UtilMath.circleIntersectsOrEnclosesLinesegment(avoidanceAreaCenter,
            avoidanceRadius, avoidanceLastPos, pos);

        UtilDraw.drawLine(avoidanceLastPos, pos, Color.green, 5f);
        if (circleIntersectsOrEnclosesSegment)
        {
            UtilDraw.drawCircle(avoidanceAreaCenter.x, avoidanceAreaCenter.y, avoidanceRadius, Color.red, 45);
            // When the move touches the circle it is resampled every 5 units and each sample is
            // pushed out. A move of 12 gives 2.4, so 2 inner samples at 5 and 10, plus the start
            // and the end point at 12.
            var drawPointDistance = 5f;

            var fullLen = avoidDelta.magnitude;
            var lenDivAvoidDistance = (fullLen / drawPointDistance);
            
            var numPoints = (int)(lenDivAvoidDistance);
            var diffMagOfLastPoint = lenDivAvoidDistance - numPoints;

            var normalizedAvoidanceDelta = avoidDelta.normalized;
            var samplePos = avoidanceLastPos;

            // The start sample is computed twice, once only for the debug cross.
            UtilDraw.drawCross(calculateAvoidance(ref samplePos, avoidanceAreaCenter, avoidanceRadius, avoidancePower), Color.yellow, 3, 0);
            var p = calculateAvoidance(ref samplePos, avoidanceAreaCenter, avoidanceRadius, avoidancePower);

            appendPoint(p, size);
            for (int i = 0; i < numPoints; i++)
            {
                samplePos = samplePos + normalizedAvoidanceDelta * drawPointDistance;

                p = calculateAvoidance(ref samplePos, avoidanceAreaCenter, avoidanceRadius, avoidancePower);
                UtilDraw.drawCross(p, Color.yellow, 1f);
                appendPoint(p, size);
            }

            p = calculateAvoidance(ref pos, avoidanceAreaCenter, avoidanceRadius, avoidancePower);

            UtilDraw.drawCross(p, Color.yellow, 3);
            appendPoint(p, size);
        }
        else
        {
            // On the second accepted input the recorded start is appended first, so the line
            // begins where input began.
            if (numAvoidanceAddPointCalls == 1)
                appendPoint(avoidanceLastPos, size);
            appendPoint(pos, size);
        }

        // Stores the raw, unpushed position, so the next segment is measured along the input path,
        // not the bent one.
        avoidanceLastPos = pos;
        numAvoidanceAddPointCalls++;
    }

    /// <summary>
    /// Returns the vector from the first to the last point; with fewer than two points it returns
    /// false and leaves dir unchanged.
    /// </summary>
    public bool tryGetInitialDrawVector(ref Vector2 dir)
    {
        if (linePoints.Count < 2)
        {
            return false;
        }

        dir = linePoints[linePoints.Count - 1].pos - linePoints[0].pos;
        return true;
    }


    /// <summary>
    /// Adds pos while keeping sections between the minimum and maximum length. The first point is
    /// added with len 0; the second must be at least the minimum away. Later points closer than
    /// sqrt(3) to the last one are dropped.
    /// </summary>
    public void appendPoint(Vector2 pos, float size)
    {
        

        if (linePoints.Count > 1)
        {
            var newP = pos;
            var lastP = this.linePoints[linePoints.Count - 1].pos;
            if ((newP - lastP).sqrMagnitude < 3.0f)
            {
                return;
            }

            var curSize = size;
            var lastSize = this.linePoints[linePoints.Count - 1].size;
            // The direction is fixed for the whole split, so inserted points lie on the straight
            // line from the old last point toward pos.
            var lastDirection = (newP - lastP).normalized;
            var secondLastP = this.linePoints[linePoints.Count - 2].pos;
            while (true)
            {
                var diffToLast = (newP - lastP);
                var sqrMag = diffToLast.sqrMagnitude;

                if (sqrMag > maxLenForSection * maxLenForSection) // first assumption: working with infinite small pointers
                {
                    // Too long: insert a point exactly one maximum section further, moving size
                    // toward the new size by the fraction covered. With max 40, the last point at
                    // (0,0) and pos at (100,0), points land at (40,0) and (80,0) with len 40, then
                    // the remaining 20 is appended by the final branch.
                    var abLen = Mathf.Sqrt(sqrMag);
                    lastSize += (curSize - lastSize) * (maxLenForSection / abLen);
                    lastP = lastP + lastDirection * maxLenForSection;
                    internAppendPoint(ref lastP, lastSize, maxLenForSection);
                }
                else if (sqrMag < minLenForSectionSquared)
                {
                    if (linePoints.Count > 1)
                    {
                        var secondLastDirection = (lastP - secondLastP).normalized;
                        var dot = Vector2.Dot(lastDirection, secondLastDirection);
                        var lastLp = linePoints[linePoints.Count - 1];
                        var len = Mathf.Sqrt(sqrMag);
                        // If the step continues almost straight (direction cosine above 0.95) and
                        // the merged section stays under the maximum, the last point is moved to
                        // pos instead of adding a short section; its len grows by the step length,
                        // which approximates the new distance.
                        if (dot > 0.95f && len + lastLp.len < maxLenForSection)
                        {
                            lastLp.pos = newP;
                            lastLp.len = lastLp.len + len;
                            lastLp.size = curSize;
                            allLength += len;
                            linePoints[linePoints.Count - 1] = lastLp;

                        }
                        else if (len * len >= minLenForSectionSquared)
                        {
                            internAppendPoint(ref newP, curSize, len);
                        }
                        else
                        {
                            // Otherwise the short step is dropped and remembered for debug
                            // drawing.
                            this.ignoredLineStart = lastP;
                            this.ignoredLineEnd = newP;
                        }
                    }
                    else
                    {
                        this.ignoredLineStart = lastP;
                        this.ignoredLineEnd = newP;
                    }
                    break;
                }
                else
                {
                    // Between the minimum and the maximum: append as is.
                    var len = Mathf.Sqrt(sqrMag);
                    internAppendPoint(ref newP, curSize, len);
                    break;
                }
            }
        }
        else if (linePoints.Count == 1)
        {
            var newP = pos;
            var lastP = this.linePoints[linePoints.Count - 1].pos;
            // The second point must be at least the minimum section length away; its len is the
            // length of this first segment.
            if ((newP - lastP).sqrMagnitude < minLenForSectionSquared)
            {
                return;
            }
            internAppendPoint(ref pos, size, (newP - lastP).magnitude);
        }
        else
        {

            internAppendPoint(ref pos, size, 0);
        }
    }

    /// <summary>
    /// Every append goes through here, so allLength stays the sum of all len values.
    /// </summary>
    private void internAppendPoint(ref Vector2 p, float s, float len)
    {
        allLength += len;
        var lp = new LinePoint(p, s, len);
        linePoints.Add(lp);
    }

    /// <summary>
    /// Removes reducement length from the start and returns how much was removed. Whole sections
    /// are dropped while the second point's len fits, and each removed first point goes to
    /// lastCutoffLines when given; the rest shortens the first section by sliding the first point
    /// toward the second. Example: points at x 0, 10 and 30 with lens 0, 10 and 20, reduced by 15:
    /// the point at 0 is dropped, then the section 10 to 30 shrinks by 5, moving the first point to
    /// 15; allLength becomes 15.
    /// </summary>
    public float reduceLengthsFromOrigin(float reducement, List<LinePoint> lastCutoffLines)
    {
        if (linePoints.Count <= 1)
            return 0;

        // Removing everything clears the path without adding any points to lastCutoffLines.
        if (reducement >= allLength)
        {
            var removed = allLength;
            clear();
            return removed;
        }

        float removedLength = 0;
        while (linePoints.Count > 1 && reducement >= linePoints[1].len)
        {
            var firstP = linePoints[1];
            if (lastCutoffLines != null)
            {
                lastCutoffLines.Add(linePoints[0]);
            }
            linePoints.RemoveAt(0);

            reducement -= firstP.len;
            allLength -= firstP.len;
            removedLength += firstP.len;
            // The new first point gets len 0, since the start of the line has no section before
            // it.
            firstP.len = 0;
            linePoints[0] = firstP;
        }
        // A single leftover point cannot form a segment, so it is reported as cut off and the path
        // is cleared.
        if (linePoints.Count <= 1)
        {
            if (lastCutoffLines != null)
            {
                if (linePoints.Count > 0)
                {
                    lastCutoffLines.Add(linePoints[0]);
                }
            }
            clear();
            return removedLength;
        }

        if (reducement > 0)
        {
            var first = linePoints[0];
            var second = linePoints[1];
            second.len = second.len - reducement;
            // first ends up second.len away from second along their old segment, so len still
            // matches the real distance.
            first.pos = second.pos + (first.pos - second.pos).normalized * second.len;

            allLength -= reducement;
            removedLength += reducement;
            linePoints[0] = first;
            linePoints[1] = second;
        }

        return removedLength;
    }

    /// <summary>
    /// Mirror of reduceLengthsFromOrigin at the tail: whole last sections are removed while their
    /// len fits, then the last point is pulled toward the second-last by the rest. Cut points are
    /// not reported here.
    /// </summary>
    public float reduceLengthsFromEnd(float reducement)
    {
        if (linePoints.Count <= 1)
            return 0;

        if (reducement >= allLength)
        {
            var removed = allLength;
            clear();
            return removed;
        }
        float removedLength = 0;

        while (linePoints.Count > 1 && reducement >= linePoints[linePoints.Count - 1].len)
        {
            var lastP = linePoints[linePoints.Count - 1];
            linePoints.RemoveAt(linePoints.Count - 1);

            reducement -= lastP.len;
            allLength -= lastP.len;
            removedLength += lastP.len;
        }
        // A single leftover point is cleared along with the path.
        if (linePoints.Count <= 1)
        {
            clear();
            return removedLength;
        }

        if (reducement > 0)
        {
            var lastLastP = linePoints[linePoints.Count - 2];
            var lastP = linePoints[linePoints.Count - 1];
            lastP.len = lastP.len - reducement;
            lastP.pos = lastLastP.pos + (lastP.pos - lastLastP.pos).normalized * lastP.len;

            allLength -= reducement;
            removedLength += reducement;
            linePoints[linePoints.Count - 2] = lastLastP;
            linePoints[linePoints.Count - 1] = lastP;
        }

        return removedLength;
    }


    /// <summary>
    /// Returns two vertices per point, or null with fewer than two points. In each pair the even
    /// index lies on the side of the normal (-dy, dx) and the odd index on the other, at the
    /// point's size from the center line, which is the order MagicLine's triangles and collider
    /// expect.
    /// </summary>
    public Vector2[] updateVertices()
    {
        vertices = null;
        if (linePoints.Count == 2)
        {
            //easy simple inefficient bad case
            var P0 = linePoints[0].pos;
            var P1 = linePoints[1].pos;

            var P0size = linePoints[0].size;
            var P1size = linePoints[1].size;

            var leftNormal = new Vector2(-1, 1);
            var diff = P1 - P0;
            // With two points, both ends are offset along the single segment's normal.
            leftNormal = new Vector2(-diff.y, diff.x).normalized;
            var P0left = P0 - P0size * leftNormal;
            var P0right = P0 + P0size * leftNormal;
            var P1left = P1 + P1size * leftNormal;
            var P1right = P1 - P1size * leftNormal;

            vertices = new Vector2[linePoints.Count * 2];
            vertices[0] = P0right;
            vertices[1] = P0left;

            vertices[2] = P1left;
            vertices[3] = P1right;
        }
        else if (linePoints.Count > 2)
        {
            vertices = new Vector2[linePoints.Count * 2];
            int idx = 0;
            var P0 = linePoints[0].pos;
            var P1 = linePoints[1].pos;

            var P0size = linePoints[0].size;
            var leftNormal = new Vector2(-1, 1);
            var diff = P1 - P0;
            leftNormal = new Vector2(-diff.y, diff.x).normalized;
            Vector2 P0left, P0right;
            P0left = P0 - P0size * leftNormal;
            P0right = P0 + P0size * leftNormal;

            // Each step builds the pair for the middle point of three, offset along the normal of
            // the bisected direction of its two segments.
            for (int i = 2; i < linePoints.Count; i++)
            {
                var PBefore = linePoints[i - 2].pos;
                var P = linePoints[i - 1].pos;
                var PNext = linePoints[i].pos;
                var size = linePoints[i - 1].size;
                var avgDir = ((PNext - P).normalized + (P - PBefore).normalized).normalized;
                var avgNorm = new Vector2(-avgDir.y, avgDir.x);
                var diffNorm = (P - PBefore);

                var normalDir = new Vector2(-diffNorm.y, diffNorm.x).normalized;

                var dotProduct = Vector2.Dot(avgNorm, normalDir);

                var epsilon = 0.01f;
                if (dotProduct < epsilon && dotProduct > -epsilon)
                {
                    dotProduct = epsilon * Mathf.Sign(dotProduct);

                }

                // Dividing by the cosine between the bisector normal and the incoming segment's
                // normal keeps both edges at distance size from the segments (a miter join). A 90
                // degree turn gives cos 45, so 1.41 times size; sharper turns are capped at twice
                // size, and a cosine near zero is forced to 0.01 in magnitude to avoid dividing by
                // zero.
                var distLineTo = size / dotProduct;
                if (distLineTo > size * 2)
                {
                    distLineTo = size * 2;
                }

                var left = P + distLineTo * avgNorm;
                var right = P + distLineTo * -avgNorm;

                // The first pair is written together with the first interior pair, so the array
                // follows point order.
                if (i == 2)
                {
                    vertices[idx++] = P0right;
                    vertices[idx++] = P0left;
                    vertices[idx++] = left;
                    vertices[idx++] = right;
                }
                else
                {
                    vertices[idx++] = left;
                    vertices[idx++] = right;
                }


                P0left = right;
                P0right = left;

            }

            // The last pair uses the final segment's normal and the last point's own size.
            var secLastP1 = linePoints[linePoints.Count - 2].pos;
            var lastP1 = linePoints[linePoints.Count - 1].pos;

            var lastP1size = linePoints[linePoints.Count - 1].size;

            var leftNorm = new Vector2(-1, 1);
            var lastDiff = lastP1 - secLastP1;
            leftNorm = new Vector2(-lastDiff.y, lastDiff.x).normalized;
            var P1left = lastP1 - lastP1size * leftNorm;
            var P1right = lastP1 + lastP1size * leftNorm;

            vertices[idx++] = P1right;
            vertices[idx++] = P1left;
        }
        return vertices;
    }

    /// <summary>
    /// Draws the same outline as updateVertices as red boxes per segment, the raw polyline in cyan
    /// and the last dropped short step in black.
    /// </summary>
    public void drawWithDebugLines()
    {
        if (linePoints.Count == 2)
        {
            //easy simple inefficient bad case
            var P0 = linePoints[0].pos;
            var P1 = linePoints[1].pos;

            var P0size = linePoints[0].size;
            var P1size = linePoints[1].size;

            var leftNormal = new Vector2(-1, 1);
            var diff = P1 - P0;
            leftNormal = new Vector2(-diff.y, diff.x).normalized;
            var P0left = P0 - P0size * leftNormal;
            var P0right = P0 + P0size * leftNormal;
            var P1left = P1 + P1size * leftNormal;
            var P1right = P1 - P1size * leftNormal;

            UtilDraw.drawBox(P0left, P0right, P1left, P1right, Color.red);
        }
        else if (linePoints.Count > 2)
        {
            var P0 = linePoints[0].pos;
            var P1 = linePoints[1].pos;

            var P0size = linePoints[0].size;
            var leftNormal = new Vector2(-1, 1);
            var diff = P1 - P0;
            leftNormal = new Vector2(-diff.y, diff.x).normalized;
            Vector2 P0left, P0right;
            P0left = P0 - P0size * leftNormal;
            P0right = P0 + P0size * leftNormal;

            for (int i = 2; i < linePoints.Count; i++)
            {
                var PBefore = linePoints[i - 2].pos;
                var P = linePoints[i - 1].pos;
                var PNext = linePoints[i].pos;
                var size = linePoints[i - 1].size;
                var avgDir = ((PNext - P).normalized + (P - PBefore).normalized).normalized;

                var avgNorm = new Vector2(-avgDir.y, avgDir.x);
                var diffNorm = (P - PBefore);

                var normalDir = new Vector2(-diffNorm.y, diffNorm.x).normalized;

                var dotProduct = Vector2.Dot(avgNorm, normalDir);
                var epsilon = 0.01f;

                if (dotProduct < epsilon && dotProduct > -epsilon)
                {
                    dotProduct = epsilon * Mathf.Sign(dotProduct);

                }

                var distLineTo = size / dotProduct;

                if (distLineTo > size * 2)
                {
                    distLineTo = size * 2;
                }

                var left = P + distLineTo * avgNorm;
                var right = P + distLineTo * -avgNorm;

                UtilDraw.drawBox(P0left, P0right, left, right, Color.red);
                P0left = right;
                P0right = left;

            }



            var secLastP1 = linePoints[linePoints.Count - 2].pos;
            var lastP1 = linePoints[linePoints.Count - 1].pos;

            var lastP1size = linePoints[linePoints.Count - 1].size;

            var leftNorm = new Vector2(-1, 1);
            var lastDiff = (lastP1 - secLastP1);
            leftNorm = new Vector2(-lastDiff.y, lastDiff.x).normalized;
            var P1left = lastP1 - lastP1size * leftNorm;
            var P1right = lastP1 + lastP1size * leftNorm;

            UtilDraw.drawBox(P0left, P0right, P1right, P1left, Color.red);
        }

        for (int i = 1; i < linePoints.Count; i++)
        {
            Debug.DrawLine(new Vector3(linePoints[i - 1].pos.x, linePoints[i - 1].pos.y),
                new Vector3(linePoints[i].pos.x, linePoints[i].pos.y), Color.cyan);
        }
        Vector2 ignLineStart, ignLineEnd;
        this.getLastIgnoredLine(out ignLineStart, out ignLineEnd);
        UtilDraw.drawLine(ignLineStart, ignLineEnd, Color.black, 5);
    }
}
