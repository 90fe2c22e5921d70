/*
 * Moves this object along a BezierSpline over duration seconds, once, looping or back and forth,
 * after an optional wait for init.
 */
using UnityEngine;

/*
* SplineWalker
*/
 
public class SplineWalker : MonoBehaviour 
{
    public BezierSpline spline;
    public float duration;

    private float progress;
    public SplineWalkerMode mode;

    private bool goingForward = true;
    private bool inited = true;

    void Start()
    {
        if (UtilValnerel.waitsForInit (this.gameObject))
        {
            this.inited = false;
        }
    }

    public void OnInit()
    {
        this.inited = true;
    }

	void Update()
	{
        float _dt = TimeEx.GameDeltaTime;
        if (!this.inited) return;

		if (this.goingForward)
        {
            // progress is the spline parameter from 0 to 1, so duration must not be zero.
            progress += _dt / duration;
            if (progress > 1f)
            {
                if (mode == SplineWalkerMode.Once)
                {
                    progress = 1f;
                }
                else if (mode == SplineWalkerMode.Loop)
                {
                    progress -= 1f;
                }
                else
                {
                    // Back-and-forth mode reflects the overshoot: a progress of 1.05 becomes 0.95
                    // and the direction reverses.
                    progress = 2f - progress;
                    goingForward = false;
                }
            }
        }
        else
        {
            progress -= _dt / duration;
            if (progress < 0f)
            {
                // Reflects at 0 the same way, so -0.03 becomes 0.03.
                progress = -progress;
                goingForward = true;
            }
        }

        Vector3 position = spline.GetPoint(progress);
        this.transform.position = position;
    }
}
