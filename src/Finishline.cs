using UnityEngine;

/// <summary>
/// The end of a regular level. LevelCore and MagicWand read its x. Valnerel's first contact ends the
/// level as the boss level does: the session is finished, game logic stops and the finished screen
/// shows.
/// </summary>
[RequireComponent(typeof(DetectValnerel))]
public class Finishline : MonoBehaviour
{
	private bool finished = false;

	void collisionWithValnerelObject(GameObject valnerel)
	{
		// Contacts arrive once per ray hit, several times a frame; only the first one counts.
		if (finished) {
			return;
		}
		finished = true;

		GlobalGameOptions.getGlobalGameOptions().levelCore.onLevelFinished();

		UtilEngine.BroadcastAll("OnGlobalStopGameLogic");
		UtilEngine.BroadcastAll("OnGlobalValnerelFinishedLevel");
	}
}
