/*
 * Plays an attack animation on a child Animator while the sibling ObstacleMove is moving. OnInit
 * must run first, because it caches mover and Update does nothing while mover is null. Update
 * starts a timer once the mover's machine is in its move state and fires attack_done shortly
 * before moveTime runs out. A touch fires bite.
 */
using UnityEngine;

public class AnimateSlideSpider : MonoBehaviour {

	public string animationTrigger = "attack";
	
	// Use this for initialization
	public void OnInit () {
		Animator anim = transform.GetComponentInChildren<Animator>();
		if(anim) {
			anim.SetTrigger("attack");	
		}
		mover = GetComponent<ObstacleMove>();
	}
	
	ObstacleMove mover;
	bool wasAttacking;
	bool attackDone;
	float time;
	
	
	// Update is called once per frame
	void Update () {
		float dt = TimeEx.GameDeltaTime;
		
		if(!mover || attackDone) {
			return;
		}
		
		if(wasAttacking) {
			time += dt;
		}
		
		if(!wasAttacking) {
			// Attacking starts on the first frame the mover's state machine reports its move
			// state, and it starts only once, because attackDone later ends all updates.
			if(mover.getMachine().CurrentState == mover.getStateMove()) {
				wasAttacking = true;
				
				
			}
			
		}
		
		if(wasAttacking) {
			// time counts only while attacking, so attack_done fires 0.8 s before moveTime: with
			// moveTime 2.0 it fires when time reaches 1.2.
			if(time >= mover.moveTime-0.8f) {
				wasAttacking = false;
				attackDone = true;
				Animator anim = GetComponentInChildren<Animator>();
				if(anim) {
					anim.SetTrigger("attack_done");	
				}
			}
		}
		
		
	}
	
	void collisionWithValnerelObject(GameObject valnerel) {
		Animator anim = GetComponentInChildren<Animator>();
		if(anim) {
			anim.SetTrigger("bite");	
		}
	}
	
}
