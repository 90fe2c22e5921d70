/*
 * A SpineEnemyAnimation reporting a turn duration of 0.3 and a spatial size of 100 by 100. Its
 * Start is empty.
 */
using UnityEngine;

public class BroomPatrolAnim : SpineEnemyAnimation {

	public void Start () {
	
	}
	
	public override float getTurnDuration() {
		return 0.3f;
	}
	
	
	public override int getSpatialHeight () {
		return 100;
	}
	
	public override int getSpatialWidth () {
		return 100;
	}
}
