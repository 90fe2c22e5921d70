/// <summary>
/// How a SplineWalker goes on at the end of its spline: stop, start over, or walk back.
/// </summary>
public enum SplineWalkerMode {
	Once,
	Loop,
	PingPong
}
