/*
 * Component lookups that tell whether an object still has an enabled IInitComponent, and find the
 * first component implementing IEnemyAnimation, or null.
 */
using UnityEngine;

public class UtilValnerel {
	public static bool waitsForInit(GameObject obj) {
		MonoBehaviour[] behaviours = obj.GetComponents<MonoBehaviour>();
		foreach (MonoBehaviour beha in behaviours) {
			// Disabled IInitComponent behaviours do not count as waiting.
			if (beha is IInitComponent && beha.enabled) {
				return true;
			}
		}
		return false;
	}
	
	public static IEnemyAnimation findEnemyAnimation(GameObject go) {
		Component[] behaviours = go.GetComponents<Component>();
		for (int i = 0; i < behaviours.Length; i++) {
			if (behaviours[i] is IEnemyAnimation) {
				return behaviours[i] as IEnemyAnimation;
			}
		}
		return null;
		
	}
}
