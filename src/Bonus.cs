using UnityEngine;

/// <summary>
/// A collectible. Valnerel's contact adds getNumBonus() to the session's collected bonus, tells the
/// listener ("OnBonusCollect") and removes the bonus.
/// </summary>
[RequireComponent(typeof(DetectValnerel))]
public class Bonus : MonoBehaviour
{
	public int numBonus = 1;

	// Told about the collection, e.g. the cave light that follows this bonus.
	public GameObject listener;

	private bool collected = false;

	public int getNumBonus()
	{
		return numBonus;
	}

	void collisionWithValnerelObject(GameObject valnerel)
	{
		if (collected) {
			return;
		}
		collected = true;

		GlobalGameOptions.getGlobalGameOptions().levelCore.currentSession.collectedBonus += getNumBonus();

		if (listener != null) {
			listener.SendMessage("OnBonusCollect", SendMessageOptions.DontRequireReceiver);
		}

		// Inactive at once, so the recount below no longer finds it; the total stays the same.
		gameObject.SetActive(false);
		Destroy(gameObject);
		UtilEngine.BroadcastAll("OnGlobalBonusCountChange");
	}
}
