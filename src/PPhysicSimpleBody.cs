/*
 * Probes ground, slope, drop-offs and obstacles around a walking position with raycasts and writes
 * what it finds into a PPhysicSimpleBodyCollision. scanCollision casts straight down, then
 * diagonally forward-down. If that diagonal misses, it casts down from a point one scanRadius
 * ahead and below. Last, it casts diagonally forward-down from scanRadius above. internRaycast
 * reports only the first solid hit among up to three. Nothing moves here; callers act on the
 * result.
 */
using UnityEngine;


/**
 * Rigidbody for PPhysics (Platform Physics).
 * Manuell movement of this body.
 * 
 * 
 * **/
public class PPhysicSimpleBody : MonoBehaviour
{
	public float scanRadius = 20;

	public Vector2 scanOffset;
	
    public enum WalkDir { Left, Right }

    private PPhysics physics;

	private RaycastHit2D[] colResult = new RaycastHit2D[3];
	
	void Start()
    {
        physics = PPhysics.getPPhysics();
    }


	/// <summary>
	/// Any value other than Left maps to Left.
	/// </summary>
	public WalkDir getOppositDir(WalkDir current) {
		if (current == WalkDir.Left) {
			return WalkDir.Right;
		}
		return WalkDir.Left;
	}
	
	/**
	 * Scans the current position and directions, with the settings of this instance.
	 *
	 *
	 * */
	public void scanCollision(Vector2 pos, WalkDir walkDir, PPhysicSimpleBodyCollision outColInfo, LayerMask ground) {
		
		float dirFactor = walkDir == WalkDir.Left ? -1f : 1f;
		
		// The flags, centerPoint and groundCollider are reset on each scan; groundPoint,
		// groundVector, groundAssistPoint and headPoint keep their earlier values unless set
		// below.
		outColInfo.grounded = false;
		outColInfo.stuck = false;
		outColInfo.groundedAssist = false;
		outColInfo.centerPoint = pos;
		outColInfo.abyssDetected = false;
		outColInfo.groundCollider = null;

		Color drawColor ;


		//Check ground in
		
		Vector2 dir = new Vector2(0, -1);
		// The ground ray reaches 1.2 times scanRadius, which is 24 for the default 20.
		int foundGroundHitType = internRaycast(ref pos, ref dir, scanRadius * 1.2f, ground);
        if (physics.DebugDraw) {
			drawColor = Color.green;
			Debug.DrawLine(pos, pos+ dir * scanRadius, drawColor);
		}
		if (foundGroundHitType >= 0) {
			outColInfo.grounded = true;
			outColInfo.groundPoint = colResult[foundGroundHitType].point;
			outColInfo.groundCollider = colResult[foundGroundHitType].collider;
			
            if (physics.DebugDraw) {
				UtilDraw.drawCross(colResult[foundGroundHitType].point, Color.red, 3);
			}
		}
		
		//Assist check forward
		float assistRange = scanRadius;
		// The diagonal reach is scanRadius times √2, about 28.3 for 20.
		float hypotenuse = Mathf.Sqrt(assistRange * assistRange + assistRange * assistRange);
		dir = new Vector2(1 * dirFactor, -1);
		int foundAssistHitType = internRaycast(ref pos, ref dir, hypotenuse, ground);
        if (physics.DebugDraw) {
			drawColor = Color.green;
			Debug.DrawLine(pos, pos + dir.normalized * hypotenuse, drawColor);
		}
		
		if (foundAssistHitType >= 0) {
			
			outColInfo.groundedAssist = true;
			
			// groundVector runs from the ground point to the forward hit and gives the slope
			// ahead; it is set only when the ground ray also hit.
			if (foundGroundHitType >= 0) {
				outColInfo.groundVector = colResult[foundAssistHitType].point - outColInfo.groundPoint;
				outColInfo.groundAssistPoint = colResult[foundAssistHitType].point;
                if (physics.DebugDraw) {
  					Vector2 downAssist = new Vector2(0, -scanRadius);
				  	Debug.DrawLine(pos + downAssist * 2, pos + downAssist * 2 + outColInfo.groundVector, Color.white);
				}
			}
			
            if (physics.DebugDraw) {
			    UtilDraw.drawCross(colResult[foundAssistHitType].point, Color.red, 3);
			}
		}
		else {
	
			// After a diagonal miss, a 40-unit ray is cast down from (±scanRadius, -scanRadius)
			// relative to pos; if it also misses, an abyss ahead is flagged.
			int assistAbyssDown = 40;
			Vector2 downAssist = new Vector2(scanRadius * dirFactor, -scanRadius);
			dir = new Vector2(0, -1);
			Vector2 assistOrigin = pos + downAssist;
			int foundAbyssProbeHitType = internRaycast(ref assistOrigin, ref dir, assistAbyssDown, ground);
            if (physics.DebugDraw) {
				drawColor = Color.green;
				Debug.DrawLine(pos + downAssist, pos + downAssist + dir * assistAbyssDown, drawColor);
			}
			if (foundAbyssProbeHitType == -1) {
				outColInfo.abyssDetected = true;
			}
			else {
                if (physics.DebugDraw) {
					UtilDraw.drawCross(colResult[foundAbyssProbeHitType].point, Color.red, 3);
				}
				
				if (foundGroundHitType >= 0) {
					outColInfo.groundVector = colResult[foundAbyssProbeHitType].point - outColInfo.groundPoint;
	                if (physics.DebugDraw) {
	  					downAssist = new Vector2(0, -scanRadius);
					  	Debug.DrawLine(pos + downAssist * 2, pos + downAssist * 2+ outColInfo.groundVector, Color.white);
					}
				}
					
			}
		}
		

		
		//obstacle detection
		dir = new Vector2(1 * dirFactor, -1);
		// The obstacle probe starts scanRadius above pos and runs forward-down; any solid hit sets
		// stuck and headPoint.
		Vector2 offsetRaise = new Vector2(0, scanRadius);
		
		Vector2 obstacleOrigin = pos + offsetRaise;
		int foundObstacle = internRaycast(ref obstacleOrigin, ref dir, Mathf.Sqrt(scanRadius * scanRadius + scanRadius * scanRadius), ground);
        if (physics.DebugDraw) {
			drawColor = Color.green;
			Debug.DrawLine(obstacleOrigin, obstacleOrigin + dir * scanRadius, drawColor);
		}
		
		if (foundObstacle >= 0) {

			outColInfo.headPoint = colResult[foundObstacle].point;
			outColInfo.stuck = true;
		    if (physics.DebugDraw) {
				UtilDraw.drawCross(colResult[foundObstacle].point, Color.red, 3);
			}
			
		}
	}
	
	/// <summary>
	/// Returns the colResult index of the first non-trigger hit within three results, or -1.
	/// Callers must read colResult at that index before the next cast overwrites it.
	/// </summary>
	private int internRaycast(ref Vector2 pos, ref Vector2 dir, float rad, int layermask) {

		int hits = Physics2D.RaycastNonAlloc(pos, dir, colResult, rad, layermask);
		
		if (hits > 0 &&  colResult[0].collider != null && !colResult[0].collider.isTrigger) {
			return 0;
		}
		if (hits > 1 &&  colResult[1].collider != null && !colResult[1].collider.isTrigger) {
			return 1;
		}
		if (hits > 2 &&  colResult[2].collider != null && !colResult[2].collider.isTrigger) {
			return 2;
		}
		return -1;
	}
	
}
