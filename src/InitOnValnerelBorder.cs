using UnityEngine;

/// <summary>
/// Keeps its object's scripts waiting (IInitComponent) until Valnerel comes within border units of
/// the object's x; timeOffset seconds later it sends them "OnInit", once.
/// </summary>
public class InitOnValnerelBorder : MonoBehaviour, IInitComponent
{
	public float border = 500.0f;
	public float timeOffset = 0.0f;

	private bool reached = false;
	private float waited = 0.0f;

	void Update()
	{
		if (!reached) {
			GameObject valnerel = GlobalGameOptions.getGlobalGameOptions().MainCharacter;
			if (valnerel == null || CSTransform.GetX(valnerel.transform) < CSTransform.GetX(transform) - border) {
				return;
			}
			reached = true;
		}
		waited += TimeEx.GameDeltaTime;
		if (waited >= timeOffset) {
			SendMessage("OnInit", SendMessageOptions.DontRequireReceiver);
			enabled = false;
		}
	}
}
