/*
 * Calls SetTrigger on this object's Animator with animationTrigger whenever
 * collisionWithValnerelObject runs. With suspendAnimationTillTouch set, it also disables the
 * SkeletonAnimator a few frames after start and re-enables it on that call.
 */
using UnityEngine;

public class AnimateOnTouch : MonoBehaviour {

	public string animationTrigger;
	public bool suspendAnimationTillTouch;
	bool suspensionDone;
	int numFrames;
	
	void LateUpdate () {
		if(suspendAnimationTillTouch) {
			numFrames++;
			// numFrames keeps counting every frame, but suspensionDone makes the disable happen
			// once only, on the third LateUpdate.
			if(!suspensionDone && numFrames == 3) {
				SkeletonAnimator anim = GetComponent<SkeletonAnimator>();
				if(anim) {
					anim.enabled = false;
				}
				
				suspensionDone = true;
			}
		}
	}
	
	void collisionWithValnerelObject(GameObject valnerel) {

		if(suspendAnimationTillTouch) {
			SkeletonAnimator anim = GetComponent<SkeletonAnimator>();
			if(anim) {
				anim.enabled = true;
			}
		}

		
		Animator animator = GetComponent<Animator>();
		if(animator) {
			animator.SetTrigger(animationTrigger);
		}
	}
	
}
