/*
 * Drives a drawn line as a Unity component: input positions are fed to a MagicPathLine, which
 * samples them and pushes them out of an avoidance circle. Every change rebuilds a triangle-strip
 * mesh, a closed EdgeCollider2D outline and two cap objects from the path's vertex pairs.
 * startLine must run first, since the other input methods return early while no path exists. Each
 * frame the object drifts in X at the global flow speed and the path is shifted by the same
 * amount. reduceLengths trims the path from either end, scattering tail particles near points cut
 * from the start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;


public class MagicLine : MonoBehaviour
{
    /// <summary>
    /// Mesh buffers, reallocated on each rebuild: two vertices and UVs per path point and six
    /// triangle indices per segment.
    /// </summary>
    private Vector3[] newVertices;
    private Vector2[] newUV; //optional to texture the mesh
    private int[] newTriangles;
    private bool updateMesh = false;

    private MagicPathLine magicLine = null;
    private List<Vector2> newPathLinePoints = new List<Vector2>();
    private GameObject endCap = null;
    private GameObject startCap = null;

    /// <summary>
    /// Reused list that receives the points cut off the start by reduceLengths, for the particle
    /// scatter.
    /// </summary>
    private List<LinePoint> tmpLinePointBuffer = new List<LinePoint>();
    private ParticleSystem.Particle[] tmpParticleBuffer;
    private ParticleSystem[] tmpParticleSystemBuffer;

    private float lastSwipeInputTime = -1;


    //represents the min and max amount of nodes of the line (sample count)
    [Range(1f, 100f)] public float min = 10f;
    /// <summary>
    /// min and max are handed to MagicPathLine as the minimum and maximum section length between
    /// nodes, not as counts.
    /// </summary>
    [Range(1f, 100f)] public float max = 40f;
    [Range(1f, 1000f)] public float maxLen = 200f;
    /// <summary>
    /// The half-width grows from minDrawSize to maxDrawSize as the path length goes from 0 to
    /// drawDistanceToMax.
    /// </summary>
    public float maxDrawSize = 10;
    public float minDrawSize = 3;
    public float drawDistanceToMax = 200;

    /// <summary>
    /// The avoidance circle is centered at the caller's avoidance center plus this offset.
    /// </summary>
    public Vector2 avoidanceOffset = new Vector2(-8, 8);
    [Range(10f, 200f)] public float avoidanceRadius = 30;
    [Range(10f, 500f)] public float avoidancePower = 30;

    public float debug_all_len = 0f;

    [HideInInspector] public GameObject weldingParticles = null;
    /// <summary>
    /// When set, its child particle systems are scattered around points trimmed from the start of
    /// the path.
    /// </summary>
    [HideInInspector] public GameObject weldingTailParticles = null;




    void Start()
    {
        Mesh mesh = new Mesh();
        mesh.MarkDynamic();
        GetComponent<MeshFilter>().mesh = mesh;

        transform.SetValues(0, 0);
    }

    /// <summary>
    /// Resets a cached instance: clear hides the caps and disables the collider, dropping the path
    /// makes the next startLine build a fresh one, and the collider is then switched back on.
    /// </summary>
    public void OnReuseObject(ObjectCache cache)
    {
        clear();
        magicLine = null;
        transform.SetValues(0, 0);
        lastSwipeInputTime = -1;
        var collider2D = GetComponent<EdgeCollider2D>();
        collider2D.enabled = true;
    }

    /// <summary>
    /// findCaps runs first because clear can be called before any mesh build has looked the caps
    /// up.
    /// </summary>
    private void clear()
    {
        findCaps();
        if (magicLine != null)
        {
            magicLine.clear();
        }
        GetComponent<MeshFilter>().mesh.Clear();
        var collider2D = GetComponent<EdgeCollider2D>();
        collider2D.enabled = false;

        endCap.transform.SetScaleXY(0, 0);
        startCap.transform.SetScaleXY(0, 0);
    }

    void Update()
    {
        var dt = TimeEx.GameDeltaTime;
        var globalOptions = GlobalGameOptions.getGlobalGameOptions();

        // Path points move by the same X step, and mesh vertices are stored relative to
        // transform.position, so this drift needs no mesh rebuild.
        transform.SetX(transform.position.x + dt * globalOptions.options.MagicFlowSpeed);
        if (magicLine != null)
        {
            magicLine.setOverallOffsetX(transform.GetX());
        }
    }

    /// <summary>
    /// Positive v trims that much length from the start, negative v trims -v from the end, and zero
    /// changes nothing.
    /// </summary>
    public void reduceLengths(float v)
    {
        if (magicLine == null)
            return;

        if (v > 0)
        {
            tmpLinePointBuffer.Clear();
            magicLine.reduceLengthsFromOrigin(v, tmpLinePointBuffer);

            if (weldingTailParticles != null)
            {
                tmpParticleSystemBuffer = weldingTailParticles.GetComponentsInChildren<ParticleSystem>();
                DropParticlesAroundZone(tmpParticleSystemBuffer, tmpLinePointBuffer);
            }

            updateLine();
        }
        else if (v < 0)
        {
            magicLine.reduceLengthsFromEnd(-v);
            updateLine();
        }
    }


    private void DropParticlesAroundZone(ParticleSystem[] ps, List<LinePoint> removedPoints)
    {
        for (int i = 0; i < ps.Length; i++)
        {
            DropParticlesAroundZone(ps[i], removedPoints);
        }
    }

    /// <summary>
    /// Each particle with at least one second left that lies within 20 units (squared distance 400)
    /// of any removed point gets 0.95 seconds left and a random velocity of 50 to 199 per axis
    /// toward negative X and Y; the shortened lifetime stops it from being kicked again on later
    /// calls.
    /// </summary>
    private void DropParticlesAroundZone(ParticleSystem ps, List<LinePoint> removedPoints)
    {
        if (tmpParticleBuffer == null || ps.particleCount > tmpParticleBuffer.Length)
        {
            tmpParticleBuffer = new ParticleSystem.Particle[ps.particleCount * 2];
        }

        var tmpParticleCounter = ps.GetParticles(tmpParticleBuffer);
        float minSqrDist = 400;
        for (int p = 0; p < tmpParticleCounter; p++)
        {
            if (tmpParticleBuffer[p].remainingLifetime < 1)
                continue;

            for (int i = removedPoints.Count - 1; i >= 0; i--)
            {
                var diff = new Vector2(tmpParticleBuffer[p].position.x, tmpParticleBuffer[p].position.y) -
                           new Vector2(removedPoints[i].pos.x, removedPoints[i].pos.y);
                var sqrDist = diff.x * diff.x + diff.y * diff.y;
                if (sqrDist < minSqrDist)
                {
                    tmpParticleBuffer[p].remainingLifetime = 0.95f;
                    tmpParticleBuffer[p].velocity = new Vector3(-Random.Range(50, 200), -Random.Range(50, 200), 0);
                }
            }
        }
        ps.SetParticles(tmpParticleBuffer, tmpParticleCounter);
    }

    private void findCaps()
    {
        if (endCap == null)
        {
            endCap = gameObject.findChild("EndCap");
            startCap = gameObject.findChild("StartCap");
        }
    }

    public GameObject getCap()
    {
        return endCap;
    }

    /// <summary>
    /// combines 2 lines into a mesh
    /// </summary>
    private void updateLine()
    {
        if (magicLine == null)
            return;

        // With fewer than two points the mesh, collider and caps keep their last state.
        var lineList = magicLine.getSwipeList();
        if (lineList.Count < 2)
            return;

        findCaps();

        Mesh mesh = GetComponent<MeshFilter>().mesh;

        var collider = GetComponent<EdgeCollider2D>();

        // lineV holds two vertices per path point, even indices on one side of the line and odd on
        // the other; both loops below rely on that order.
        var lineV = magicLine.updateVertices();

        // For N points: 2N vertices, 2N-2 triangles (two per segment) and a collider outline of 4N
        // points.
        int numV = lineList.Count * 2;

        int numF = numV - 2;
        this.newVertices = new Vector3[numV];
        this.newUV = new Vector2[numV];
        this.newTriangles = new int[numF * 3];//3 vertices of the triangle

        int uvCounter = 0;
        Vector2[] colliderV = new Vector2[(numF + 2) * 2];
        //some magic to create a triangle list 
        for (int i = 0; i < numV; i += 2)
        {
            if (i == 0)
            {
                //the first grabbing
                this.newVertices[0] = new Vector3(lineV[0].x, lineV[0].y, 0) - transform.position;
                this.newVertices[1] = new Vector3(lineV[1].x, lineV[1].y, 0) - transform.position;
                this.newUV[0] = new Vector2(0, 1);
                this.newUV[1] = new Vector2(0, 0);
                uvCounter++;
            }
            else
            {
                this.newVertices[i] = new Vector3(lineV[i].x, lineV[i].y, 0) - transform.position;
                this.newVertices[i + 1] = new Vector3(lineV[i + 1].x, lineV[i + 1].y, 0) - transform.position;
                // u counts path points, so a texture repeats once per segment; v is 1 on the even
                // side and 0 on the odd side.
                this.newUV[i] = new Vector2(uvCounter, 1);
                this.newUV[i + 1] = new Vector2(uvCounter, 0);

                // Segment k fills indices 6(k-1) to 6(k-1)+5 with two triangles over vertices i-2,
                // i-1, i and i+1; for i=2 these are (3,1,0) and (2,3,0).
                int tIdx = (uvCounter - 1) * 3 * 2;
                this.newTriangles[tIdx] = i + 1;
                this.newTriangles[tIdx + 1] = i - 1;
                this.newTriangles[tIdx + 2] = i - 2;
                this.newTriangles[tIdx + 3] = i;
                this.newTriangles[tIdx + 4] = i + 1;
                this.newTriangles[tIdx + 5] = i - 2;

                uvCounter++;
            }
        }

        // The outline is filled from both ends: startIdx walks forward along the odd side, endIdx
        // walks backward along the even side, and the array starts and ends on vertex 0, closing
        // the loop.
        int startIdx = 0;
        int endIdx = colliderV.Length - 1;
        // simple colider test
        for (int i = 0; i < numV; i += 2)
        {
            if (i == 0)
            {
                colliderV[startIdx++] = lineV[0] - (Vector2)transform.position;
                colliderV[startIdx++] = lineV[1] - (Vector2)transform.position;
            }
            else
            {
                colliderV[startIdx++] = lineV[i - 1] - (Vector2)transform.position;
                colliderV[startIdx++] = lineV[i + 1] - (Vector2)transform.position;
                colliderV[endIdx--] = lineV[i - 2] - (Vector2)transform.position;
                colliderV[endIdx--] = lineV[i] - (Vector2)transform.position;

                // Only the final pair matches, since i is always even; it adds the last odd and
                // last even vertex so the two walks meet. With two points the outline is
                // v0,v1,v1,v3,v3,v2,v2,v0.
                if (i == numV - 1 || i == numV - 2)
                {
                    colliderV[startIdx++] = lineV[i + 1] - (Vector2)transform.position;
                    colliderV[endIdx--] = lineV[i] - (Vector2)transform.position;
                }
            }
        }

        collider.points = colliderV;

        //draw the Mesh
        mesh.Clear();
        mesh.vertices = newVertices;
        mesh.triangles = newTriangles;
        mesh.uv = newUV;

        // The end cap sits at the midpoint of the last vertex pair, turned a quarter turn from
        // that cross-section and scaled with the line's width there; the start cap below uses the
        // first pair the same way.
        var lastP = (Vector2)(newVertices[newVertices.Length - 1] + transform.position);
        var prevP = (Vector2)(newVertices[newVertices.Length - 2] + transform.position);
        var diff = (lastP - prevP);
        var diffCenter = prevP + diff * 0.5f;
        
        endCap.transform.SetValues(diffCenter.x, diffCenter.y);
        var rotZ = Mathf.Atan2(diff.y, diff.x);
        endCap.transform.SetRotZ(rotZ * Mathf.Rad2Deg + 90);
        endCap.transform.SetScaleXY(0.015625f * diff.magnitude);

        lastP = (Vector2)(newVertices[0] + transform.position);
        prevP = (Vector2)(newVertices[1] + transform.position);
        diff = (lastP - prevP);
        diffCenter = prevP + diff * 0.5f;
        

        startCap.transform.SetValues(diffCenter.x, diffCenter.y);

        rotZ = Mathf.Atan2(diff.y, diff.x);
        startCap.transform.SetRotZ(rotZ * Mathf.Rad2Deg + 90);
        startCap.transform.SetScaleXY(0.015625f * diff.magnitude);

    }

    public float getLength()
    {
        if (magicLine == null)
            return 0;

        return magicLine.getAllLength();
    }

    /// <summary>
    /// Creates the path on first use only; an existing path keeps its points, and the input
    /// position is not recorded.
    /// </summary>
    public void startLine(Vector2 worldInputPosition)
    {
        if (magicLine == null)
        {
            magicLine = new MagicPathLine(min, max);
        }
        lastSwipeInputTime = -1;
    }

    /// <summary>
    /// Adds an input sample with a width that grows with the path's length, then rebuilds mesh,
    /// collider and caps.
    /// </summary>
    public void updateLine(Vector2 worldInputPosition, Vector2 avoidanceCenter)
    {
        if (magicLine == null)
            return;

        // With the defaults 3, 10 and 200, a path 100 long gives 3 + 0.5 * 7 = 6.5, and any length
        // of 200 or more gives 10.
        var drawRadiusOffSizes = Mathf.Min(maxDrawSize - minDrawSize,
            (magicLine.getAllLength() / drawDistanceToMax) * (maxDrawSize - minDrawSize));

        magicLine.appendPointUsingAvoidanceArea(worldInputPosition, minDrawSize + drawRadiusOffSizes,
            avoidanceCenter + avoidanceOffset, avoidanceRadius, avoidancePower);

        updateLine();
    }

    public MagicPathLine getInternPath()
    {
        return magicLine;
    }

    public void endLine(Vector2 worldInputPosition)
    {
    }

    public void destroy()
    {
        clear();
    }
}
