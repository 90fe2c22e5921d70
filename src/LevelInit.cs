/*
 * When LevelCore sends OnLevelCoreDone, places a marker where the player died farthest in a level
 * not yet finished.
 */
using System.Collections;
using UnityEngine;



[RequireComponent(typeof(LevelCore))]
public class LevelInit : MonoBehaviour {
	public GameObject FarestGameMarker;
	public GameObject ValnerelCorps;
	public float overwriteGameOptionLimitPathsPerDeciPixel;

	private GameObject farestGameMakerBorder;

	private void InitDeadNorys(LevelCore lvlCore)
	{
		if (!lvlCore.levelSessionOverview.levelFinished
		    && lvlCore.levelSessionOverview.farestDieSession!=null)
		{
			Vector3 pos = new Vector3(lvlCore.levelSessionOverview.farestDieSession.diePositionX,lvlCore.levelSessionOverview.farestDieSession.diePositionY);
			// Only the saved death x is used; the height is fixed at 360.
			pos.y = 360;
			if (FarestGameMarker!=null)
			{
				farestGameMakerBorder = GameObject.Instantiate(FarestGameMarker, pos, Quaternion.identity) as GameObject;
				StartCoroutine(fixPosition());
			}
		}

	}


	IEnumerator fixPosition()
	{
		
		yield return new WaitForFixedUpdate();
		yield break;
	}

	public void OnLevelCoreDone()
	{
		LevelCore lvlCore = this.GetComponent<LevelCore>();
		InitDeadNorys (lvlCore);
	}
}
