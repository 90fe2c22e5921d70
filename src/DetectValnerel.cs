using UnityEngine;

/// <summary>
/// Marks an object Valnerel can touch. Every contact (one per ray hit, so several a frame) is handed on
/// to the object's scripts as "collisionWithValnerelObject".
/// </summary>
public class DetectValnerel : MonoBehaviour
{
	public void sendWithValnerel(GameObject valnerel) {
		SendMessage("collisionWithValnerelObject", valnerel, SendMessageOptions.DontRequireReceiver);
	}
}
