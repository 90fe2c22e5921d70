/*
 * Measures frame rate on unscaled time once physics starts, and stops while paused. It keeps a
 * running mean and copies it into the session while the session is still open.
 */
using UnityEngine;

public class LevelStats : MonoBehaviour
{

    LevelCore core;
    long numSamples;
    bool trackFps;
	
	public float avrgFPS = -1;
	public int currentFps = 60;
	float lastUpdateTime = -1;

    void Awake()
    {


    }

    void Start()
    {

        core = this.GetComponent<LevelCore>();

    }

    public void OnGlobalLevelPhysicsStarts()
    {
        trackFps = true;
    }




	public void onGlobalPauseGame()
    {
        trackFps = false;
    }

	public void onGlobalResumeGame()
    {
        trackFps= true;
        // The reset makes the first frame after resume skip one sample, so the pause itself is not
        // measured as a frame.
        lastUpdateTime = -1;
    }
	
	void Update()
    {
        if (trackFps)
        {
			updateFps();
			lastUpdateTime = Time.unscaledTime;
        }
    }
	
	void updateFps()
    {
		float t = Time.unscaledTime;
		
		if (lastUpdateTime >= 0)
		{
	        numSamples++;
	        float frameDuration = t - lastUpdateTime;
	        currentFps = Mathf.RoundToInt(1f/frameDuration);
	        
	        // Cumulative mean: with an average of 60 over 3 samples, a fourth sample of 40 gives
	        // 0.75*60 + 0.25*40 = 55.
	        float weight = 1f/numSamples;
	        if (avrgFPS<0)
	        {
	        	// first run
	        	avrgFPS = currentFps;
	        }
	        else
	        {
	        	avrgFPS = (1-weight)*avrgFPS + weight*currentFps;
	        }
	        if(core.currentSession.endReason=="UNKNOWN")
	        {
	        	core.currentSession.avrgFPS = avrgFPS;
	        }
		}

    }
}
