using UnityEngine;

/// <summary>
/// 2D shortcuts for transforms: position is read and written in world space, scale is the local
/// scale, rotation the euler angles in degrees. Callable statically or as extension methods.
/// </summary>
public static class CSTransform {

	public static float GetX( this Transform t ){
		return t.position.x;
	}
	public static float GetY( this Transform t ){
		return t.position.y;
	}
	public static float GetZ( this Transform t ){
		return t.position.z;
	}

	public static void SetX( this Transform t, float x ){
		Vector3 p = t.position;
		p.x = x;
		t.position = p;
	}
	public static void SetY( this Transform t, float y ){
		Vector3 p = t.position;
		p.y = y;
		t.position = p;
	}
	public static void SetZ( this Transform t, float z ){
		Vector3 p = t.position;
		p.z = z;
		t.position = p;
	}
	// z is kept.
	public static void SetValues( this Transform t, float x, float y ){
		t.position = new Vector3( x, y, t.position.z );
	}

	public static float GetScaleX( this Transform t ){
		return t.localScale.x;
	}
	public static float GetScaleY( this Transform t ){
		return t.localScale.y;
	}
	public static void SetScaleXY( this Transform t, float scale ){
		SetScaleXY( t, scale, scale );
	}
	public static void SetScaleXY( this Transform t, float scaleX, float scaleY ){
		t.localScale = new Vector3( scaleX, scaleY, t.localScale.z );
	}

	public static float GetRotZ( this Transform t ){
		return t.eulerAngles.z;
	}
	public static void SetRotX( this Transform t, float angle ){
		Vector3 r = t.eulerAngles;
		t.eulerAngles = new Vector3( angle, r.y, r.z );
	}
	public static void SetRotY( this Transform t, float angle ){
		Vector3 r = t.eulerAngles;
		t.eulerAngles = new Vector3( r.x, angle, r.z );
	}
	public static void SetRotZ( this Transform t, float angle ){
		Vector3 r = t.eulerAngles;
		t.eulerAngles = new Vector3( r.x, r.y, angle );
	}

	// Moves a GUI element by an offset in its parent's units (the canvas' reference pixels).
	public static void MoveX( GameObject go, float dx ){
		go.transform.localPosition = go.transform.localPosition + new Vector3( dx, 0, 0 );
	}
	public static void MoveY( GameObject go, float dy ){
		go.transform.localPosition = go.transform.localPosition + new Vector3( 0, dy, 0 );
	}

	public static void TranslateX( Transform t, float dx ){
		SetX( t, t.position.x + dx );
	}
	public static void TranslateY( Transform t, float dy ){
		SetY( t, t.position.y + dy );
	}
}
