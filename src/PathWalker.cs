/*
 * Moves this object along the first BezierSpline or CircleSpline found on it or its parents, at a
 * fixed speed in pixels per second. Start builds the path and sets the facing. It then places the
 * object at the start, at the end or a pre-walked distance along the path. When turnScanDistance
 * is positive, it also runs a second copy of the path that far ahead for turn detection. Update
 * waits for init and waitOnStart and steps both paths by the same distance. It reverses at a
 * non-looped end in Patrol mode and fires a turn animation at the end, or when the x or y
 * direction of the scan point changes.
 */
using UnityEngine;

/*
* PathWalker
*/
 
public class PathWalker : MonoBehaviour 
{
	public enum LookDir { left, right }
	public enum Behavior { Patrol, PatrolOnce }
    public enum TurnAnimationBehavior { DontTurn, TurnOnEnd, TurnOnXChange, TurnOnYChange }

    public float walkPixelPerSecond = 100;
    /// <summary>
    /// Distance in pixels walked along the path before the first frame.
    /// </summary>
    public float preWalk = 0;
    public bool startFromEnd = false;
    public Behavior behavior;
    public TurnAnimationBehavior whenTurn = TurnAnimationBehavior.TurnOnEnd;
    public LookDir startViewDirection;
    public float waitOnStart = 0.0f;
    /// <summary>
    /// How far the scan path leads the walker; changes in its direction are what fire TurnOnXChange
    /// and TurnOnYChange.
    /// </summary>
    public float turnScanDistance;

    private bool goingForward = true;
    private IPath path;
    private IPath scanPath;

    private float progress;
    private IEnemyAnimation animation;   
    private bool inited = true;
    /// <summary>
    /// The last sign of scan movement; 0 means no measurement has been taken yet.
    /// </summary>
    private int lastXDir;
    private int lastYDir;
    private Vector3 oldScanPos;

    private void OnInit()
    {
        this.inited = true;
    }

    void Start()
    {
        if (UtilValnerel.waitsForInit (this.gameObject))
        {
            this.inited = false;
        }

        // GetComponentsInParent includes this object, and the first spline component in the
        // returned list is the one used.
        Component[] components = this.GetComponentsInParent<Component>();

        for(int i = 0; i < components.Length; ++i)
        {
            Component c = components[i];
            if (c is BezierSpline)
            {
                this.path = new PathSpline(c as BezierSpline);

                // The scan path is a separate walker on the same shape, so it keeps its own t.
                if (this.turnScanDistance > 0)
                {
                    this.scanPath = new PathSpline(c as BezierSpline);
                }
                break;
            }
            else if(c is CircleSpline)
            {
                this.path = new PathCircle(c as CircleSpline);

                if (this.turnScanDistance > 0)
                {
                    this.scanPath = new PathCircle(c as CircleSpline);
                }
                break;
            }
        }

		this.animation = UtilValnerel.findEnemyAnimation (this.gameObject);

        if (this.path == null)
        {
            Debug.LogWarning(this.gameObject.name + " has a Pathwalker but is not set on a path!");
            this.enabled = false;
            return;
        }

		if (this.animation != null)
        {
			if (this.startViewDirection == LookDir.left)
			{
				this.animation.setLeft();
			}
			else
			{
				this.animation.setRight();
			}
        }

		// The pre-walk and the scan lead are each split into 10 steps, so a long distance crosses
		// path ends one piece at a time. Feedback is ignored here, so no reversal happens.
		int steps = 10;
		this.goingForward = !this.startFromEnd;

        if (this.preWalk > 0)
        {
            if (this.startFromEnd)
            {
	            this.path.resetToEnd();
                if (this.scanPath != null) this.scanPath.resetToEnd();
			}
			else
			{
	            this.path.resetToStart();
	            if (this.scanPath != null) this.scanPath.resetToStart();
			}

			Vector3 prewalkPosition = new Vector3();

			for (int i = 0; i < steps; ++i)
			{
				IPathWalkFeedback f;
				prewalkPosition = this.path.walkOnPath(this.goingForward, this.preWalk / steps, out f);
				
				if (this.scanPath != null)
				{
					this.scanPath.walkOnPath(this.goingForward, this.preWalk / steps, out f);
				}
			}

			this.transform.position = prewalkPosition;
        }
        else
        {
            if (this.startFromEnd)
            {
                this.transform.position = this.path.resetToEnd();

                if (this.scanPath != null)
                {
                    this.oldScanPos = this.scanPath.resetToEnd();
                }
            }
            else
            {
                this.transform.position = this.path.resetToStart();

                if (this.scanPath != null)
                {
                    this.oldScanPos = this.scanPath.resetToStart();
                }
            }
        }

        if (this.scanPath != null)
		{
			IPathWalkFeedback f;

			// Example: a turnScanDistance of 50 gives ten 5-pixel steps, leaving the scan path 50
			// ahead and oldScanPos at its position.
			for (int i = 0; i < steps; ++i)
			{
				this.oldScanPos = this.scanPath.walkOnPath(this.goingForward, this.turnScanDistance / steps, out f);
			}
		}
	}

	void Update () 
	{
        float _dt = TimeEx.GameDeltaTime;
        if (!this.inited) return;

		if (_dt <= 0.0f) return; // don't move if no time step did pass

		if (this.waitOnStart > 0.0f)
		{
			this.waitOnStart -= _dt;
			return;
		}

		Vector3 scanPos;

		// Without a scan path, direction changes are measured from the walker's own position
		// before the move.
		if (this.scanPath == null)
		{
			this.oldScanPos = this.transform.position;
		}

		IPathWalkFeedback feedback;
        Vector3 position = this.path.walkOnPath(this.goingForward, this.walkPixelPerSecond * _dt, out feedback); 

		if (this.scanPath != null)
		{
			IPathWalkFeedback scanfeedback;
			scanPos = this.scanPath.walkOnPath(this.goingForward, this.walkPixelPerSecond * _dt, out scanfeedback); 
		}
		else
		{
			scanPos = position;
		}

		// Patrol reverses both walkers at a non-looped end. PatrolOnce keeps going the same way,
		// which leaves it at the end of the path.
		if (feedback == IPathWalkFeedback.ReachedEnd && 
			this.behavior == Behavior.Patrol && 
			!this.path.isLoop())
        {
            this.goingForward = !this.goingForward;

            if (this.whenTurn == TurnAnimationBehavior.TurnOnEnd && this.animation != null)
            {
            	this.animation.turn();
            }
        }

		if (this.animation != null)
		{
	    	if (this.whenTurn == TurnAnimationBehavior.TurnOnXChange || this.whenTurn == TurnAnimationBehavior.TurnOnYChange)
	    	{
	    		// Example: moving from x 10 to 12 gives an xDir of 1. Mathf.Sign returns 1 for
	    		// zero, so standing still counts as positive.
	    		int xDir = (int)Mathf.Sign(scanPos.x - this.oldScanPos.x);
	    		int yDir = (int)Mathf.Sign(scanPos.y - this.oldScanPos.y);

	    		this.oldScanPos = scanPos;

	    		// The first measurement only sets the reference, so no turn fires on the first
	    		// frame.
	    		if (this.lastXDir == 0)
	    		{
	    			this.lastXDir = xDir;
	    			this.lastYDir = yDir;
	    		}
	    		else 
	    		{
		    		if (this.whenTurn == TurnAnimationBehavior.TurnOnXChange && xDir != this.lastXDir ||
		    			this.whenTurn == TurnAnimationBehavior.TurnOnYChange && yDir != this.lastYDir)
		    		{
		    			this.animation.turn();
		    		}

		    		this.lastXDir = xDir;
		    		this.lastYDir = yDir;
		    	}
		    }
		}

        this.transform.position = position; 
	}
}
