/*
 * A SpineEnemyAnimation that starts its Animator on the idle trigger. It reports a turn duration
 * of 0.3 and a spatial size of 130 wide by 120 high.
 */
using UnityEngine;

public class BroomAttackAnim : SpineEnemyAnimation {

	// Use this for initialization
	public void Start () {
		GetComponent<Animator>().SetTrigger("idle");
	
	}
	
	public override float getTurnDuration() {
		return 0.3f;
	}
	
	public override int getSpatialWidth () {
		return 130;
	}
	
	public override int getSpatialHeight () {
		return 120;
	}
}
