using UnityEngine;

/// <summary>
/// Broadcasts GlobalFixMySprite once, either in Start or after waitForNumFrames updates, then turns
/// itself off.
/// </summary>
public class PNGMagicFixMySprite : MonoBehaviour
{
	public float waitForNumFrames = 0.0f;
	
	// Use this for initialization
	void Start () 
	{
	
		if(waitForNumFrames <= 0.0f)
		{
			enabled = false;
			
			UtilEngine.BroadcastAll("GlobalFixMySprite", gameObject);
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(waitForNumFrames > 0.0f)
		{
			// Counts updates, not seconds.
			waitForNumFrames--;
			return;
		}
		
		UtilEngine.BroadcastAll("GlobalFixMySprite", gameObject);
		
		enabled = false;
	}
}
