/*
 * Extension method that turns a Vector2 into a Vector3, keeping x and y.
 */
using UnityEngine;

public static class VectorExtensions {

	// z is 0.
	public static Vector3 To3( this Vector2 v ){
		return new Vector3( v.x, v.y, 0 );
	}
}
