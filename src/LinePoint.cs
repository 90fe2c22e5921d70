/*
 * A sampled path node: its position, half-width, and the length of the segment ending at it.
 */
using UnityEngine;

public struct LinePoint
{
    public Vector2 pos;
    public float size;
    public float len;

    public LinePoint(Vector2 pos, float size, float len)
    {
        this.pos = pos;
        this.size = size;
        this.len = len;
    }
}
