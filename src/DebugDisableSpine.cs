/*
 * When the global PerformanceDisableSpine option is on, waits three frame ends after Start and
 * then disables every SkeletonAnimator on this object and its children. When the option is off, it
 * does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DebugDisableSpine : MonoBehaviour {

	public DebugDisableSpine()
    {
    }

    // Use this for initialization
    void Start () {
        GlobalGameOptions globalOpt = GlobalGameOptions.getGlobalGameOptions();
        if (globalOpt.PerformanceDisableSpine)
        {
            StartCoroutine(DisableAfterFrames());
        }
        else
        {
            return;
        }
    }

    IEnumerator DisableAfterFrames()
    {
        // The animators are switched off only after three frames have ended, so they still run
        // during those first frames.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        // The default overload skips components on inactive child objects, so those animators stay
        // enabled.
        var skeletonAnimators = gameObject.GetComponentsInChildren<SkeletonAnimator>();
        
        foreach (var skeletonAnimator in skeletonAnimators)
        {
            skeletonAnimator.enabled = false;
        }
    }
}
