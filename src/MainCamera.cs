/*
 * Runs an orthographic camera that follows followObject with a damped lead ahead of it, and sets
 * its size from the screen's aspect ratio. FixedUpdate reapplies the aspect whenever the screen
 * size changes, unless ForceScreen is in effect. After death or a logic stop, the camera keeps
 * drifting forward on its last speed instead of following.
 */
using UnityEngine;

public class MainCamera : MonoBehaviour
{
    public static float referenceOrhtographicSize = 295f;
	public static float orhtographicSizeIPad = 395f;

    public GameObject followObject;
    public GameObject witch;
    public bool blockLeftBorder = true;
    public bool FixedHeight;
    public int bottomLine;
	public float overwriteFollowSmoothness;
	public float overwriteDistanceFactor;
	public bool doOverwriteDistanceFactor;
    private float lastSpeed;
    bool doNotFollow;
    float stopTime;

    /// <summary>
    /// The camera keeps unrounded x and y here, while the transform gets integer positions.
    /// </summary>
    float x; //stores current position
    float y;
    Vector2 followPosition;
    bool overwriteScreenRatio;
    /// <summary>
    /// Holds width times height, not a ratio; FixedUpdate compares it to detect a resize.
    /// </summary>
    int lastRoughAspect;

    private GlobalGameOptions options;

    void Awake()
    {
        if (followObject != null)
        {
            transform.position = followObject.transform.position;
        }
        x = transform.position.x;
        y = transform.position.y;
        followPosition = new Vector2(x, y);

        options = GlobalGameOptions.getGlobalGameOptions();

		applyAspect(Screen.width, Screen.height);

		if (options.PerformanceOptionDisableFog)
		{
			ParticleSystem[] particleSys = GetComponentsInChildren<ParticleSystem>();
			foreach(var pS in particleSys)
			{
				Destroy(pS.gameObject);
			}
		}
    }


    /// <summary>
    /// Uses the same threshold as applyAspect, about 1.833.
    /// </summary>
    public static bool IsExtraWide
    {
        get
        {
            float currentW = Screen.width;
            float currentH = Screen.height;
            bool isExtraWide = currentW / currentH > 11f / 6f;

            return isExtraWide;
        }
    }

    public static bool IsIPhoneExtraWide
    {
        get
        {
            return false;
        }
    }




    public static float UIMarginLeft
    {
        get
        {
            if (IsIPhoneExtraWide)
            {
                return 70f;
            }
            if (IsExtraWide)
            {
                return 50f;
            }
            return 0;
        }
    }

    public static float UIMarginRight
    {
        get
        {
            if (IsIPhoneExtraWide)
            {
                return 70f;
            }
            if (IsExtraWide)
            {
                return 50f;
            }
            return 0;
        }
    }




    public static float UIMarginTop
    {
        get
        {
            if (IsIPhoneExtraWide)
            {
                return 10f;
            }
            if (IsExtraWide)
            {
                return 10f;
            }
            return 0;
        }
    }




    public static float UIMarginBottom
    {
        get
        {
            if (IsIPhoneExtraWide)
            {
                return 20f;
            }
            if (IsExtraWide)
            {
                return 10;
            }
            return 0;
        }
    }





    private void applyAspect(int w, int h)
    {
        Debug.LogFormat("ratio: --------------> {0}", 1.0f * w / h);

        // Above 11:6 the screen counts as extra wide.
        if (1f * w / h > 11f / 6f)
        {
            applyExtraWideAspect(w, h);
        }
        else
        {
            applyNormalWideAspect(w, h);
        }
    }





    void applyNormalWideAspect(int w, int h)
    {
        float ratio = 16f / 9f;
        float currentRatio = 1f * w / h;
        // For example, a 4:3 screen gives 1.778 / 1.333 * 295, about 393, so the camera shows more
        // height.
        float size = ratio / currentRatio * referenceOrhtographicSize;

        GetComponent<Camera>().orthographicSize = size;
        transform.position = new Vector3(transform.position.x, 0, transform.position.z);
        y = 0;
        lastRoughAspect = w * h;
    }





    void applyExtraWideAspect(int w, int h)
    {
        int originalW = w;
        float ratio = 16f / 9f;
        // Width is cut back to a 16:9 width, so the size stays near 295. For example, 2340x1080
        // becomes 1920x1080 and gives exactly 295.
        w = (int)(h * ratio);
        float newRatio = 1f * w / h;
        float size = ratio / newRatio * referenceOrhtographicSize;

        GetComponent<Camera>().orthographicSize = size;
		
        transform.position = new Vector3(transform.position.x, 0, transform.position.z);
        y = 0;
        // Stores the real width, so the resize check in FixedUpdate still matches the actual
        // screen.
        lastRoughAspect = originalW * h;
    }
	

	public void ForceScreen(int w, int h)
    {
        // While set, FixedUpdate stops replacing the forced size with the real screen's.
        overwriteScreenRatio = true;
        applyAspect(w, h);
    }




    public void DisableForceScreen()
    {
        overwriteScreenRatio = false;
        applyAspect(Screen.width, Screen.height);
    }





	void FixedUpdate()
    {
        if (Screen.width * Screen.height != lastRoughAspect && !overwriteScreenRatio)
        {
            applyAspect(Screen.width, Screen.height);
        }

        if (followObject == null)
        {
            return;
        }

        float lastX = transform.position.x;
        // Restores the unrounded position before damping, so integer truncation does not build up
        // from step to step.
        transform.position = new Vector2(x, y);

        float halfHeight = GetComponent<Camera>().orthographicSize;
        float halfWidth = GetComponent<Camera>().aspect * halfHeight;
		
        if (doNotFollow)
        {
            // stopTime grows to one second of unscaled time; the eased speed moves the follow
            // point only while it is positive.
            float timeFactor = Mathf.Clamp01(stopTime / 1f);
			float extraX =  Interpolate2.CubicEaseIn(0f, lastSpeed, 1f-timeFactor);
            if (extraX > 0)
                followPosition.x += extraX;

            stopTime += Time.unscaledDeltaTime;
        }
        else
        {
			followPosition.x = followObject.transform.position.x;
			followPosition.y = followObject.transform.position.y;
        }

		float extraWidthOnIPhoneExtraWide = 0;
		if (IsIPhoneExtraWide)
		{
			extraWidthOnIPhoneExtraWide = 400f;
		}
		
        // The camera center leads the target. For example, a half width of 524 and a factor of 0.5
        // put it 262 units ahead.
        float targetX = followPosition.x + (halfWidth - extraWidthOnIPhoneExtraWide) * (doOverwriteDistanceFactor ? overwriteDistanceFactor : options.options.CameraDistanceFactor);
		float targetY = followPosition.y;
        float dampedX = UtilMath.SmoothValue(transform.position.x, targetX, (overwriteFollowSmoothness>0)?overwriteFollowSmoothness:options.options.CameraFollowSmoothness);
		float dampedY;
		if (FixedHeight)
		{
			dampedY = bottomLine + halfHeight;
		}
		else
		{
			dampedY = UtilMath.SmoothValue (transform.position.y, targetY, (overwriteFollowSmoothness>0)?overwriteFollowSmoothness:options.options.CameraFollowSmoothness);
			// The bottom edge of the view is never below bottomLine.
			if (dampedY - halfHeight < bottomLine)
			{
				dampedY = halfHeight + bottomLine;
			}
		}

        // With blockLeftBorder set, the left edge of the view never goes past x = 0.
        if (dampedX - halfWidth < 0 && blockLeftBorder)
        {
            dampedX = halfWidth;
        }

        x = dampedX;
        y = dampedY;
        transform.position = new Vector2((int)dampedX, (int)dampedY);
        if (!doNotFollow) {
            // Speed is updated only while following, so drifting uses the speed from the last
            // followed step.
            lastSpeed = x - lastX;
        }
    }

    Rect getCameraWorldRect()
    {
        float halfHeight = GetComponent<Camera>().orthographicSize;
        float halfWidth = GetComponent<Camera>().aspect * halfHeight;
        // The visible world area, centered on the rounded transform position.
        return new Rect(transform.position.x - halfWidth, transform.position.y - halfHeight, halfWidth * 2f, halfHeight * 2f);
    }



    public bool DoNotFollow
    {
        get { return this.doNotFollow; }
        set { doNotFollow = value; }
    }






    public void OnGlobalValnerelDied()
    {
        // Both events switch the camera to drifting.
        doNotFollow = true;
    }
    public void OnGlobalStopGameLogic()
    {
        doNotFollow = true;
    }
}
