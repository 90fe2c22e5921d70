/*
 * Static debug-drawing helpers for Unity. The Debug.DrawLine ones draw lines that last one frame
 * or a given duration. The Gizmos ones are meant to be called from a gizmo-drawing callback such
 * as OnDrawGizmos, and they change the shared Gizmos.color and Gizmos.matrix. The box helpers turn
 * a corner given by x,y into the center that Gizmos.DrawCube expects, and the sprite helpers read
 * sprite sizes and pivots through UtilEngine.
 */
using UnityEngine;

public class UtilDraw {

	/// <summary>
	/// Draws an X rather than a plus: both lines run diagonally through point, each spanning 2*len
	/// on both axes.
	/// </summary>
	public static void drawCross( Vector3 point, Color col, float len = 3.0f, float dur = 0 ){ //debug draw
		Vector3 offsetx = new Vector3( len, len);
		Vector3 offsety = new Vector3( len, -len);
		Debug.DrawLine( point - offsetx, point + offsetx, col, dur );
		Debug.DrawLine( point - offsety, point + offsety, col, dur );
	}

	public static void gizmosDrawCross( Vector3 point, Color col, float len = 3.0f  ){ //gizmos draw
		Vector3 offsetx = new Vector3( len, len);
		Vector3 offsety = new Vector3( len, -len);
		Gizmos.color = col;
		Gizmos.DrawLine( point - offsetx, point + offsetx );
		Gizmos.DrawLine( point - offsety, point + offsety );
	}
	public static void gizmosDrawLine( float x, float y, float x2, float y2, Color col ){
		Gizmos.color = col;
		Vector3 p1 = new Vector3( x, y, 0 );
		Vector3 p2 = new Vector3( x2, y2, 0 );
		Gizmos.DrawLine( p1, p2 );
	}
	public static void gizmosDrawSpriteBounds( GameObject obj, Color col ){
		if( obj == null )
			return;
		SpriteRenderer sp = obj.GetComponent<SpriteRenderer>();
		if( sp == null )
			return;
		// x,y is the top-right corner of the world-space bounds; the receiving helper subtracts
		// half the size, so the cube lands on bounds.center.
		float x = (sp.bounds.center.x + sp.bounds.extents.x);
		float y = (sp.bounds.center.y + sp.bounds.extents.y);
		float w = (sp.bounds.max.x - sp.bounds.min.x);
		float h = (sp.bounds.max.y - sp.bounds.min.y);
		gizmosInternRotatedDrawBoxFilled( x, y, w, h, col );
	}
	public static void gizmosDrawSpriteTextureBounds( GameObject obj, Color col ){
		if( obj == null )
			return;
		SpriteRenderer sp = obj.GetComponent<SpriteRenderer>();
		if( sp == null )
			return;
		Vector2 size = UtilEngine.getSpriteSize( sp.sprite );
		Vector2 pivotPixel = UtilEngine.getSpritePivotPixel( sp.sprite );
		Vector3 p;
		p = new Vector3();
		Vector3 s;
		s = new Vector3();
		// Offsets the cube center from the pivot: a 2x1 sprite with pivot (1,0.5) gives p (0,0),
		// so the box is centered on the object's origin.
		p.x = (size.x*0.5f)-pivotPixel.x;
		p.y = (size.y*0.5f)-pivotPixel.y;
		s.x = size.x;
		s.y = size.y;
		// Setting the matrix draws the box in the object's local space, so it follows its rotation
		// and scale; the matrix is reset below so that the cross is drawn in world space.
		Gizmos.matrix = obj.transform.localToWorldMatrix; // I can dwrawn them relative to object View or relative to world View.
		Gizmos.color = col;
		Gizmos.DrawCube( p, s );
		Color col2 = col;
		// Halves only the RGB channels, giving a darker tint with the same alpha.
		col2.r *= 0.5f;col2.g *= 0.5f;col2.b *= 0.5f;
		Gizmos.color = col2;
		Gizmos.matrix = Matrix4x4.identity;
		gizmosDrawCross( obj.transform.localToWorldMatrix.MultiplyPoint( new Vector3(0,0,0) ), col2, 5.0f ); //hive color
	}
	public static void gizmosInternRotatedDrawBoxFilled( float x, float y, float w, float h, Color col ){
		//use gizmos because it will be drawn O_O ! debug draw gets drawn at where it is called...!!!!
		Vector3 p;
		p = new Vector3();
		Vector3 s;
		s = new Vector3();
		// Treats x,y as the top-right corner: x 5 and w 4 give center x 3. A z size of zero draws
		// a flat rectangle.
		p.x = x-w*0.5f;
		p.y = y-h*0.5f;
		s.x = w;
		s.y = h;
		Gizmos.color = col;
		Gizmos.DrawCube( p, s );
	}
	public static void gizmosDrawBoxFilled( float x, float y, float w, float h, Color col ){
		//use gizmos because it will be drawn O_O ! debug draw gets drawn at where it is called...!!!!
		Vector3 p;
		p = new Vector3();
		Vector3 s;
		s = new Vector3();
		// Treats x,y as the bottom-left corner: x 5 and w 4 give center x 7.
		p.x = x+w*0.5f;
		p.y = y+h*0.5f;
		s.x = w;
		s.y = h;
		Gizmos.color = col;
		Gizmos.DrawCube( p, s );
	}
	public static void drawBox( float x, float y, float w, float h, Color col ){
		Vector3 from =new Vector3( x, y );
		Vector3 to =new Vector3( x+w, y );
		Debug.DrawLine( from, to, col ); //absolute top line
		from = new Vector3( x+w, y );
		to = new Vector3( x+w, y+h);
		Debug.DrawLine( from, to, col );
		from = new Vector3( x+w, y+h );
		to = new Vector3( x, y+h);
		Debug.DrawLine( from, to, col );
		from = new Vector3( x, y );
		to = new Vector3( x, y+h);
		Debug.DrawLine( from, to, col );
	}

	public static void drawCircle( float x, float y, float r, Color col, float numSegs = 10 ){
		//x,y is center
		float deltaAngle = 2.0f * Mathf.PI / numSegs;
		Vector2 linestart = new Vector2( Mathf.Cos( 0 ) * r + x, Mathf.Sin( 0 ) * r + y);
		for( int i = 1; i <= numSegs; ++i ){
			float angle = deltaAngle * i;
			Vector2 lineend = new Vector2( Mathf.Cos( angle ) * r + x, Mathf.Sin ( angle ) * r + y);
			drawLine( linestart, lineend, col );
			linestart = lineend;
		}
	}
	public static void drawLine( Vector2 a, Vector2 b, Color col, float len = 0 ){
		Vector3 start = new Vector3( a.x, a.y, 0 );
		Vector3 end = new Vector3( b.x, b.y, 0 );
		Debug.DrawLine( start, end, col, 0 );
	}
	public static void drawBox( Vector2 a, Vector2 b, Vector2 c, Vector2 d, Color col ){
        
		// Draws the closed outline a-b-c-d-a, so the corners must be given in perimeter order.
		drawLine( a,b,col,0 );drawLine( b,c,col,0 );drawLine( c,d,col,0 );drawLine( d,a,col,0 );
	}
}
