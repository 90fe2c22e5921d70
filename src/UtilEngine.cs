/*
 * Static helpers for scene-wide messaging, lookup by name in the hierarchy, reading a UI Image
 * color, and sprite geometry. The sprite helpers build on each other: getPixelPerUnit derives a
 * ratio from the texture rect and the bounds, getSpriteSize and getSpritePivotPixel use it for
 * sizes and pivot offsets in units, and getPositionOnSprite maps a normalized point on the sprite
 * to local or world space. The variants ending in 2 read Sprite.rect instead of textureRect, and
 * take pivot or pixelsPerUnit directly from the sprite.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class UtilEngine{

    
	public static void BroadcastAll( string fun, object msg = null ){
		// Only the active scene's roots are visited; BroadcastMessage then reaches each root's
		// children, and DontRequireReceiver raises no error for objects without the method.
		GameObject[] roots = SceneManager.GetActiveScene().GetRootGameObjects();
		foreach( var g in roots ){
			g.BroadcastMessage( fun, msg, SendMessageOptions.DontRequireReceiver );
		}
	}
	//find only direct child
	public static GameObject findChild( GameObject parent, string childName ){
		Transform foundObj = parent.transform.Find( childName );
		return foundObj != null ? foundObj.gameObject : null;
	}
	public static GameObject searchChild( GameObject parent, string childName ){
		if( parent == null ){
			Debug.Log("meh null");
			return null;
		}
		// Depth-first: each level checks its direct children by name, then descends into them in
		// order and returns the first match.
		Transform foundObj = parent.transform.Find( childName ); //nofoundthen NULLLLLL
		if( foundObj != null )
			return foundObj.gameObject;
		for (int i = 0; i < parent.transform.childCount; ++i)
		{
			GameObject g = searchChild( parent.transform.GetChild(i).gameObject,childName );
			if (g != null)
				return g;
		}
		return null;
	}
	public static GameObject searchChildSetActive( GameObject parent, string childName, bool active ){
		GameObject g = searchChild( parent, childName );
		if( g != null )
			g.SetActive( active );
		return g;
	}
	public static GameObject findParent( GameObject go, string parentName ){
		// The starting object itself counts; the walk climbs parents until a name matches, and
		// returns null once it passes the root.
		if( go.name == parentName )
			return go;
		if( go.transform.parent == null )
			return null;
		return findParent( go.transform.parent.gameObject,parentName );
	}
	public static Color findUIImageColor( GameObject go ){
		if( go == null )
			return new Color( 0,0,0,0 );
		UnityEngine.UI.Image i = go.GetComponent<UnityEngine.UI.Image>();
		if( i )
			return i.color;
		return new Color(0,0,0,0);
	}
	public static Color findUIImageColor( GameObject go, float a ){
		if( go == null )
			return new Color( 0,0,0,a );
		UnityEngine.UI.Image i = go.GetComponent<UnityEngine.UI.Image>();
		if( i ){
			Color c = i.color; c.a = a;
			return c;
		}
		return new Color(0,0,0,a);
	}
	public static Vector2 getSpriteSize( Sprite spr ){
		Vector2 r = new Vector2();
		// Example: a 100-pixel-wide texture rect over bounds 1 unit wide gives 100 pixels per
		// unit, so the size is 1 unit; the height uses the same ratio as the width.
		float unitsPerPixel = 1.0f / getPixelPerUnit( spr );
		r.x = (spr.textureRect.width * unitsPerPixel );
		r.y = (spr.textureRect.height * unitsPerPixel );
		return r;
	}
	public static Vector2 getSpriteSize2( Sprite spr ){
		return spr.rect.size;
	}
	public static Vector2 getSpritePivot( Sprite spr ){
		Bounds b = spr.bounds;
		// Bounds are relative to the pivot, so this computes -center/size + 0.5: center 0.5 on
		// size 1 gives 0, a pivot on the left edge, and center 0 gives 0.5.
		float px = -b.center.x/b.extents.x/2.0f + 0.5f;
		float py = -b.center.y/b.extents.y/2.0f + 0.5f;
		return new Vector2( px, py );
	}
	public static Vector2 getSpritePivotPixel( Sprite spr ){
		Vector2 r = getSpritePivot( spr );
		float unitsPerPixel = 1.0f / getPixelPerUnit( spr );
		r.x = r.x * spr.textureRect.width * unitsPerPixel;
		r.y = r.y * spr.textureRect.height * unitsPerPixel;
		return r;
	}
	public static Vector2 getSpritePivotPixel2( Sprite spr ){
		Vector2 r = getSpritePivot( spr );
		float unitsPerPixel = 1.0f / spr.pixelsPerUnit;
		r.x = r.x * spr.rect.width * unitsPerPixel;
		r.y = r.y * spr.rect.height * unitsPerPixel;
		return r;
	}
	public static float getPixelPerUnit( Sprite spr ){
		if( spr.packed ){
			Debug.Log("WAIT");
		}
		Bounds b = spr.bounds;
		float ppu = spr.textureRect.width / b.size.x;
		return ppu;
	}
	public static Vector2 getPositionOnSprite( GameObject spriteObj, Vector2 posOnSprite ){
		return getPositionOnSprite( spriteObj.GetComponent<SpriteRenderer>(),posOnSprite );

	}
	public static Vector2 getPositionOnSpriteLocal( GameObject spriteObj, Vector2 posOnSprite ){
		return getPositionOnSpriteLocal( spriteObj.GetComponent<SpriteRenderer>(),posOnSprite );

	}
	public static Vector2 getPositionOnSprite( SpriteRenderer spriteRenderer, Vector2 posOnSprite ){
		Vector2 spriteSize = getSpriteSize( spriteRenderer.sprite );
		Vector2 spritePivotPixel = getSpritePivotPixel( spriteRenderer.sprite );
		// posOnSprite is normalized across the sprite; subtracting the pivot offset makes it
		// relative to the object's origin, so (0.5,0.5) on a 2x1-unit sprite with pivot (1,0.5)
		// maps to (0,0).
		posOnSprite.x = posOnSprite.x * spriteSize.x - spritePivotPixel.x;
		posOnSprite.y = posOnSprite.y * spriteSize.y - spritePivotPixel.y;
		// MultiplyPoint applies position, rotation and scale; z goes in as 0 and is dropped on
		// return.
		posOnSprite = spriteRenderer.gameObject.transform.localToWorldMatrix.MultiplyPoint(posOnSprite );
		return posOnSprite;
	}
	public static Vector2 getPositionOnSpriteLocal( SpriteRenderer spriteRenderer, Vector2 posOnSprite ){
		Vector2 spriteSize = getSpriteSize( spriteRenderer.sprite );
		Vector2 spritePivotPixel = getSpritePivotPixel( spriteRenderer.sprite );
		posOnSprite.x = posOnSprite.x * spriteSize.x - spritePivotPixel.x;
		posOnSprite.y = posOnSprite.y * spriteSize.y - spritePivotPixel.y;
		return posOnSprite;
	}
	public static Vector2 getPositionOnSpriteLocal2( SpriteRenderer spriteRenderer, Vector2 posOnSprite ){
		Vector2 spriteSize = spriteRenderer.sprite.rect.size;
		// Sprite.rect and Sprite.pivot are in pixels, so this result is in pixels relative to the
		// pivot.
		Vector2 spritePivotPixel = spriteRenderer.sprite.pivot;
		posOnSprite.x = posOnSprite.x * spriteSize.x - spritePivotPixel.x;
		posOnSprite.y = posOnSprite.y * spriteSize.y - spritePivotPixel.y;
		return posOnSprite;
	}


}
