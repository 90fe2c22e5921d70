using UnityEngine;

/// <summary>
/// A collectible. Valnerel's contact adds getNumBonus() to the session's collected bonus, tells the
/// listener ("OnBonusCollect") and removes the bonus. A bonus that leaves the view on the left
/// uncollected tells the GUI ("OnMissingABonus") once.
/// </summary>
[RequireComponent(typeof(DetectValnerel))]
public class Bonus : MonoBehaviour
{
	public int numBonus = 1;
	public GameObject collectSoundEffect;

	// Told about the collection, e.g. the cave light that follows this bonus.
	public GameObject listener;

	private bool collected = false;
	private bool missed = false;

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

		if (collectSoundEffect != null) {
			Instantiate(collectSoundEffect);
		}
		if (listener != null) {
			listener.SendMessage("OnBonusCollect", SendMessageOptions.DontRequireReceiver);
		}

		// Inactive at once, so the recount below no longer finds it; the total stays the same.
		gameObject.SetActive(false);
		Destroy(gameObject);
		UtilEngine.BroadcastAll("OnGlobalBonusCountChange");
	}

	void Update()
	{
		if (missed || collected) {
			return;
		}
		Camera cam = Camera.main;
		if (cam == null) {
			return;
		}
		float leftBorder = CSTransform.GetX(cam.transform) - cam.aspect * cam.orthographicSize;
		if (CSTransform.GetX(transform) < leftBorder) {
			missed = true;
			UtilEngine.BroadcastAll("OnMissingABonus");
		}
	}
}
