using UnityEngine;
public class UtilMath{

	public static float IncrementTowards( float n, float target, float a, float deltaTime ){
		if( n == target ){
			return n;   
		}
		else{
			float dir = Mathf.Sign( target - n );
			// If the step overshoots, the sign flips and target is returned. With n=0, target=1,
			// a=4 and dt=0.3 the step reaches 1.2, so 1 is returned.
			n += a * deltaTime * dir;
			return  (dir == Mathf.Sign(target-n))? n:target;   
		}
	}

	public static bool isClose( float val, float closeTo, float threshold = 0.01f ){
		// The comparison is strict, so a threshold of 0 is never met.
		return Mathf.Abs( val - closeTo ) < threshold;
	}

	public static float SmoothValue( float n, float target, float smoothFactor ){
		// With n=0, target=8 and factor 0.25 this gives 2. The factor is per call and is not
		// scaled by frame time.
		return n * (1.0f-smoothFactor) + target * smoothFactor;
	}
	public static float SmoothValue( float n, float target, float smoothFactor, float dt ){
		// dt only gates the step; a paused frame with dt <= 0 leaves n unchanged.
		if( dt > 0 ) return n * (1.0f-smoothFactor) + target * smoothFactor;
		else return n;
	}
	public static bool isLeft( Vector2 testPos, Vector2 lineA, Vector2 lineB ){ 
		//zero -> on line, negative -> right, positive -> left
		return (lineA.x - testPos.x) * (lineB.y - testPos.y) - (lineA.y - testPos.y) * (lineB.x - testPos.x) > 0;
	}
	/// Returns true if the segment point1-point2 intersects the circle
	/// or lies inside it
	public static bool circleIntersectsOrEnclosesLinesegment(Vector2 center, float r, Vector2 point1, Vector2 point2)
	{
		Vector2 d = point2 - point1;
		Vector2 l = point1 - center; // Ray orig - sphere center
		// a is zero when both points are equal. Then t1 and t2 are NaN, the range checks fail, and
		// only the containment check below decides.
		float a = Vector2.Dot(d, d);
		float b = 2 * Vector2.Dot(l, d);
		float radiusSquared = r * r; // Sphere radius squared
		float c = Vector2.Dot(l, l) - radiusSquared;
		
		// Solve quadratic equation for t:
		// t = ( -b +- sqrt( b*b - 4*a*c ) ) / 2a
		float discr = b * b - 4 * a * c;
		
		// No intersection, no solutions
		if ( discr < 0 )
		{ 
			return false;
		}
		else 
		{
			discr = Mathf.Sqrt(discr);
			float t1 = (-b - discr) / (2*a);
			float t2 = (-b + discr) / (2*a);  
			
			if (t1 >= 0 && t1 <= 1)
			{
				return true;
			}
			if (t2 >= 0 && t2 <= 1)
			{
				return true;
			}
			// Both roots outside 0..1 can still mean the segment lies wholly inside the circle, so
			// the endpoints are tested.
			if( l.sqrMagnitude < radiusSquared || (point2 - center).sqrMagnitude < radiusSquared )
			{
				// Draws a debug cross on every call that reaches here.
				UtilDraw.drawCross( center, Color.red );
				return true; //circle enclose segment
			}                                                  
			return false;
		}
	}
}
