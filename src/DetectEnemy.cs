using UnityEngine;

/// <summary>
/// Marks ground an enemy can stand on. Every contact is handed on to the object's scripts as
/// "collisionWithEnemyObject".
/// </summary>
public class DetectEnemy : MonoBehaviour
{
	public void sendWithEnemy(GameObject enemy) {
		SendMessage("collisionWithEnemyObject", enemy, SendMessageOptions.DontRequireReceiver);
	}
}
