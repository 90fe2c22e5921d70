/*
 * Inspector settings only: x and y radii with a lock flag, a start offset in -0.5..0.5 and a
 * fullness fraction in 0..1.
 */
using UnityEngine;

public class CircleSpline : MonoBehaviour {
	
	public bool radiusLock = true;
	public float radiusY;
	
	public float radiusX = 100.0f;
	
	[Range(-0.5f,0.5f)]
	public float start;
	
	[Range(0.0f,1.0f)]
	public float circleFullness = 1.0f;
	
}
