using UnityEngine;


/** 
 * For backward-compatibility:
 * Automatically add all sibling MonoBehaviours which implements interface ITouchable to the
 * global touch detection instance.
 * 
 * */
public class TouchListener : MonoBehaviour {

	private TouchDetection touchDetection;

	void Start () {
	
		touchDetection = TouchDetection.getTouchDetection();

		Component[] components = gameObject.GetComponents<Component>();
		for (int i=0; i<components.Length; i++) {
			if (components[i] is ITouchable) {
				touchDetection.addListener(components[i] as ITouchable);
			}
		}
	}
	
	/// <summary>
	/// Removes the same sibling ITouchable components that Start registered, so the global detector
	/// keeps no listeners from a destroyed object.
	/// </summary>
	void OnDestroy () {
		// A null here means Start never ran, so nothing was registered and there is nothing to
		// remove.
		if (touchDetection == null) {
			return;
		}
		Component[] components = gameObject.GetComponents<Component>();
		for (int i=0; i<components.Length; i++) {
			if (components[i] is ITouchable) {
				touchDetection.removeListener(components[i] as ITouchable);
			}
		}
		touchDetection = null;
	}

}
