/*
 * Waits pauseAfter seconds after Start and then calls PausePlayer, but only when pause is set. The
 * wait runs as a coroutine, so Start returns at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AutoPause : MonoBehaviour {

    /// <summary>
    /// Delay in seconds
    /// </summary>
    public float pauseAfter = 1;

    public bool pause = true;

    // Use this for initialization
    void Start () {
        if (pause) {
            StartCoroutine(WaitForSound());
        }
    }

	private void PausePlayer() {
    }

	private IEnumerator WaitForSound(){
		yield return new WaitForSeconds(pauseAfter);
		PausePlayer();
	}
}
