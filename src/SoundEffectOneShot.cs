/*
 * Plays the object's AudioSource once, optionally with a random pitch and a random start delay. It
 * then destroys the object when the delayed clip should have ended. If the static mute flag is
 * set, it destroys the object immediately instead.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class SoundEffectOneShot : MonoBehaviour
{
    public static bool muteSoundEffects = false;
    
    #region instance variables
    
    public bool randomPitch;
    public float randomPitchBase = 1;
    
    public float randomPitchRange;
    public float suspendTime;
    
    public bool randomSuspend;
    public float randomSuspendRange;
    
    private float lengthScaleFactor = 1; // for testing purposes

    private float usedSuspend;
    
    #endregion
    
    #region unity methods
    
    // Use this for initialization
    void Start ()
    {
        if (muteSoundEffects) {
            Destroy(gameObject);
            return;
        }
        AudioSource audio = GetComponent<AudioSource>();
        
        if (randomPitch) {
            // The pitch is centred on randomPitchBase: a base of 1 and a range of 0.2 give a pitch
            // between 0.9 and 1.1.
            float pitch = Random.Range(randomPitchBase - randomPitchRange/2.0f, randomPitchBase + randomPitchRange/2.0f);
            audio.pitch = pitch;
        }
        
        // usedSuspend is a field because both coroutines read it: one delays Play by it, and the
        // other adds it to the playing time.
        usedSuspend = suspendTime + (randomSuspend ? Random.Range(0, randomSuspendRange) : 0);
		
		if (usedSuspend > 0) {
			StartCoroutine(WaitForSoundToPlay());
		} else {
			audio.Play();
		}
		
        StartCoroutine(WaitForSoundToFinish());
    }
	
	IEnumerator WaitForSoundToPlay() {
		yield return new WaitForSeconds(usedSuspend);
			
		AudioSource player = GetComponent<AudioSource>();
		
        if (player != null) { player.Play(); }
	}
    
    
    /// <summary>
    /// Destroys after the delay plus the clip length at the source's pitch. Without a clip, it
    /// destroys immediately.
    /// </summary>
    IEnumerator WaitForSoundToFinish() {
        if (GetComponent<AudioSource>() != null && GetComponent<AudioSource>().clip != null) {
            // Dividing by pitch lengthens the wait for slow playback: a 2 second clip at pitch 0.5
            // with a 1 second delay waits 1 + 4 = 5 seconds.
            yield return new WaitForSeconds(usedSuspend + GetComponent<AudioSource>().clip.length * lengthScaleFactor / GetComponent<AudioSource>().pitch);
        } else {
            // no audiosource or no clip available
        }
        
        Destroy(gameObject);
        
        yield break;
    }
    
    #endregion
}
