/*
 * Extension form of UtilEngine.findChild, so callers can write parent.findChild(name).
 */
using UnityEngine;

public static class GameObjectExtensions {

	//find only direct child
	public static GameObject findChild( this GameObject parent, string childName ){
		return UtilEngine.findChild( parent, childName );
	}
}
