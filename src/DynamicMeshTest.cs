/*
 * Turns swipe input into a drawn strip. Each swipe feeds points into a MagicPathLine, and
 * updateLine rebuilds a dynamic mesh, an EdgeCollider2D outline and two cap objects from the
 * active line's vertex pairs. Every frame, Update drifts this object along x by MagicFlowSpeed,
 * passes the new x to all lines and draws debug lines for the finished ones. onTouchStart creates
 * or reuses the active line, onTouchSwipeUpdate appends a point and rebuilds, and onTouchSwipeEnd
 * drops the active reference. Points bend around a circle near the Valnerel object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Obsolete("Just a test class. Should be removed soon.")]
public class DynamicMeshTest : MonoBehaviour, ITouchable {

    private Vector3[] newVertices;
    private Vector2[] newUV;
    private int[] newTriangles;
    private bool updateMesh = false;
    /// <summary>
    /// All lines started so far, oldest first; while magicLine is set, it is also the last entry.
    /// </summary>
    private List<MagicPathLine> magicLines = new List<MagicPathLine>();

    private MagicPathLine magicLine = null;

    private GameObject endCap;
    private GameObject startCap;

    private GameObject valnerel;

    private float localTime = 0;

    [Range(1, 100)]
    public float thickness = 5;
    private float lastSwipeInputTime = -1;

    [Range(1, 100)]
    public float min = 10;
    [Range(1, 100)]
    public float max = 40;
    [Range(0, 0.5f)]
    public float scanDeltaTime;
    [Range(1, 1000)]
    public float maxLen = 200;
    public float debug_all_len;

    public float maxDrawSize = 10;
    public float minDrawSize = 3;
    public float drawDistanceToMax = 200;

    public Vector2 avoidanceOffset = new Vector2(-8, 8);
    [Range(10, 200)]
    public float avoidanceRadius = 30;
    [Range(10, 500)]
    public float avoidancePower = 30;

    void Start() {
        valnerel = GameObject.Find("Valnerel");
        endCap = UtilEngine.findChild(gameObject, "EndCap");
        startCap = UtilEngine.findChild(gameObject, "StartCap");

        Mesh viewedModelMesh = new Mesh();

        // MarkDynamic hints that the mesh is rewritten often, as updateLine does on every swipe
        // update.
        viewedModelMesh.MarkDynamic();
        GetComponent<MeshFilter>().mesh = viewedModelMesh;
    }

    void Update() {
        GlobalGameOptions gameOptions = GlobalGameOptions.getGlobalGameOptions();
        transform.SetX(transform.position.x + TimeEx.GameDeltaTime * gameOptions.options.MagicFlowSpeed);

        // The last line is skipped here while it is the active line, which gets its offset below.
        for (int i = 0; i < magicLines.Count - (magicLine != null ? 1 : 0); i++) {
            magicLines[i].setOverallOffsetX(transform.GetX());
            magicLines[i].drawWithDebugLines();
        }

        if (magicLine != null) {
            magicLine.setOverallOffsetX(transform.GetX());
        }
    }

    /// <summary>
    /// Enforces a total length budget of maxLen, walking from the newest line back. Lines past the
    /// budget are cleared, and short lines (under 20) other than the newest are cleared while their
    /// length still counts. With maxLen 200 and lengths 150, 10, 100 (oldest first): 100 leaves
    /// 100, the 10 is cleared leaving 90, and the 150 leaves -60 but is kept, because clearing
    /// starts only on the next, older line. Then only the active line's geometry is rebuilt.
    /// </summary>
    private void updateLine() {
        float remainingLength = maxLen;

        for (int i = magicLines.Count - 1; i >= 0; i--) {
            if (remainingLength < 0) {
                magicLines[i].clear();
                continue;
            }

            float lineLength = magicLines[i].getAllLength();

            if (lineLength < 20 && i < magicLines.Count - 1) {
                magicLines[i].clear();
                remainingLength -= lineLength;
                continue;
            }

            remainingLength -= lineLength;
        }

        if (magicLine == null) {
            return;
        }

        List<LinePoint> points = magicLine.getSwipeList();

        if (points.Count < 2) { //nodraw
            return;
        }

        Mesh mesh = GetComponent<MeshFilter>().mesh;
        EdgeCollider2D edgeCollider = GetComponent<EdgeCollider2D>();

        // The code expects two vertices per swipe point, in point order, so entries i and i + 1
        // form the cross-section of point i / 2.
        Vector2[] worldVertices = magicLine.updateVertices();

        // A strip of n points has 2n vertices and 2n - 2 triangles. For 3 points that is 6
        // vertices, 4 triangles, 12 triangle indices and an outline of (4 + 2) * 2 = 12 points.
        int verticesCount = points.Count * 2;
        int triangleVerticesCount = (verticesCount - 2);

        newVertices = new Vector3[verticesCount];
        newUV = new Vector2[verticesCount];
        newTriangles = new int[triangleVerticesCount * 3];

        float len = 0;

        int index = 0;

        Vector2[] edgeVertices = new Vector2[(triangleVerticesCount + 2) * 2];

        for (int i = 0; i < verticesCount; i += 2) {
            if (i == 0) { //first
                // Subtracting transform.position turns world coordinates into offsets from this
                // object, which both the mesh and the collider use.
                newVertices[0] = new Vector3(worldVertices[0].x, worldVertices[0].y, 0) - transform.position;
                newVertices[1] = new Vector3(worldVertices[1].x, worldVertices[1].y, 0) - transform.position;
            
                newUV[0] = new Vector2(0, 0);
                newUV[1] = new Vector2(0, 1);
                
                index++;
            } else {
                //new vertices (mid)

                len += points[index].len;

                newVertices[i] = new Vector3(worldVertices[i].x, worldVertices[i].y, 0) - transform.position;
                newVertices[i + 1] = new Vector3(worldVertices[i + 1].x, worldVertices[i + 1].y, 0) - transform.position;
                
                // The u coordinate equals the point index, so it grows by one per segment, while v
                // spans 0 to 1 across the width.
                newUV[i] = new Vector2(index, 0);
                newUV[i + 1] = new Vector2(index, 1);
                
                // Each segment adds two triangles (six indices) joining the previous vertex pair
                // to this one. For i = 2 (index 1, offset 0) they are 3, 1, 0 and 2, 3, 0; for i =
                // 4 (offset 6) they are 5, 3, 2 and 4, 5, 2.
                int offset = ((index - 1) * 3 * 2);
                
                newTriangles[offset + 0] = (i + 1); // 0 + 1
                newTriangles[offset + 1] = (i - 1); // 0 - 1
                newTriangles[offset + 2] = (i - 2); // 0 - 2
                
                newTriangles[offset + 3] = (i); // 0 + 0
                newTriangles[offset + 4] = (i + 1); // 0 + 1
                newTriangles[offset + 5] = (i - 2); // 0 - 2
                
                index++;
            }
        }

        // The outline is filled from both ends: one side goes forward from idxL and the
        // even-numbered side goes backward from idxR, so together they form one closed loop. For 3
        // points it reads w0, w1, w1, w3, w3, w5, w5, w4, w4, w2, w2, w0, with a repeated point at
        // each joint. The 4n writes fill the array exactly.
        int idxL = 0;
        int idxR = edgeVertices.Length - 1;

        for (int i = 0; i < verticesCount; i += 2) {
            if (i == 0) {
                edgeVertices[idxL++] = worldVertices[0] - (Vector2)transform.position;
                edgeVertices[idxL++] = worldVertices[1] - (Vector2)transform.position;
            } else {
                edgeVertices[idxL++] = worldVertices[i - 1] - (Vector2)transform.position;
                edgeVertices[idxL++] = worldVertices[i + 1] - (Vector2)transform.position;
                edgeVertices[idxR--] = worldVertices[i - 2] - (Vector2)transform.position;
                edgeVertices[idxR--] = worldVertices[i + 0] - (Vector2)transform.position;
                
                // At the last pair, the two sides are joined across the end of the strip.
                if (i == verticesCount - 1 || i == verticesCount - 2) {
                    edgeVertices[idxL++] = worldVertices[i + 1] - (Vector2)transform.position;
                    edgeVertices[idxR--] = worldVertices[i] - (Vector2)transform.position;
                }
            }
        }

        edgeCollider.points = edgeVertices;

        mesh.Clear();
        mesh.vertices = newVertices;
        mesh.triangles = newTriangles;
        mesh.uv = newUV;

        // Each cap sits on the midpoint of a vertex pair (the last pair here, the first pair
        // below), rotated 90 degrees from the width direction and scaled with the width.
        Vector2 a = newVertices[newVertices.Length - 1] + transform.position;
        Vector2 b = newVertices[newVertices.Length - 2] + transform.position;

        Vector2 curDiff = a - b;
        Vector2 center = b + (curDiff * 0.5f);

        endCap.transform.SetValues(center.x, center.y);

        float angle = Mathf.Atan2(curDiff.y, curDiff.x);
        endCap.transform.SetRotZ(angle * Mathf.Rad2Deg + 90);
        endCap.transform.SetScaleXY(0.015625f * curDiff.magnitude);

        // The start cap takes vertex 0 minus vertex 1, the reverse of the end cap's order, so the
        // two caps are turned 180 degrees apart.
        a = newVertices[0] + transform.position;
        b = newVertices[1] + transform.position;

        curDiff = a - b;
        center = b + (curDiff * 0.5f);

        startCap.transform.SetValues(center.x, center.y);

        angle = Mathf.Atan2(curDiff.y, curDiff.x);
        startCap.transform.SetRotZ(angle * Mathf.Rad2Deg + 90);
        startCap.transform.SetScaleXY(0.015625f * curDiff.magnitude);
    }

    /// <summary>
    /// Reuses magicLine if it is still set, otherwise starts a new one; either way it is appended
    /// to magicLines.
    /// </summary>
    public void onTouchStart(Vector2 worldInputPosition) {
        if (magicLine == null) {
            magicLine = new MagicPathLine(min, max);
        }

        magicLines.Add(magicLine);
        lastSwipeInputTime = -1;
    }

    public void onTouchSwipeUpdate(Vector2 worldInputPosition) {
        if (magicLine == null) {
            return;
        }
        
        CircleCollider2D coll = valnerel.GetComponent<CircleCollider2D>();
        // The avoidance center is the Valnerel collider center shifted by avoidanceOffset;
        // FixedUpdate computes the same point for its drawing.
        Vector2 valnerelPos = (Vector2)valnerel.transform.position + coll.offset + avoidanceOffset;
        
        // Width grows linearly with the drawn length and is capped at maxDrawSize. With sizes 3 to
        // 10 and drawDistanceToMax 200, a length of 100 gives 3 + 3.5 = 6.5; at 400 the extra 14
        // is limited to 7, giving 10.
        float extraWidth = Mathf.Min(maxDrawSize - minDrawSize, ((magicLine.getAllLength() / drawDistanceToMax) * (maxDrawSize - minDrawSize)));

        magicLine.appendPointUsingAvoidanceArea(worldInputPosition, minDrawSize + extraWidth, valnerelPos, avoidanceRadius, avoidancePower);

        updateLine();
    }

    void FixedUpdate() {
        CircleCollider2D coll = valnerel.GetComponent<CircleCollider2D>();
        Vector2 valnerelPos = (Vector2)valnerel.transform.position + coll.offset + avoidanceOffset;

        // Debug drawing only: the avoidance circle in yellow and a red diagonal whose length shows
        // avoidancePower.
        UtilDraw.drawCircle(valnerelPos.x, valnerelPos.y, avoidanceRadius, Color.yellow, 45);
        UtilDraw.drawLine(valnerelPos, valnerelPos + new Vector2(1, 1).normalized * avoidancePower, Color.red, 0);
    }

    /// <summary>
    /// Only drops the active reference; the finished line stays in magicLines and Update keeps
    /// moving and drawing it.
    /// </summary>
    public void onTouchSwipeEnd(Vector2 worldInputPosition) {
        magicLine = null;
    }

    public int getTouchPriority() {
        return -1;//default prio
    }

    public TouchCapture onTouchTap(Vector2 worldInputPosition) {
        return TouchCapture.None;
    }

    public TouchCapture onTouchSwipeStart(Vector2 worldInputPosition) {
        return TouchCapture.Capture;
    }

    public void onTouchUpdate(Vector2 worldInputPosition) {
    }

    public void onTouchEnd(Vector2 worldInputPosition) {
    }

}
