/*
 * At start, spawns one bonusLightPrefab for each Bonus found in the scene,
 * CaveFollowLight.generallOffset units above it. Each light is registered as its bonus's listener.
 * Lights for non-static bonuses also get the bonus as followObject so they track it. Lights for
 * static bonuses stay where they were spawned.
 */
using UnityEngine;

public class CaveLightSpawner : MonoBehaviour {

	public GameObject bonusLightPrefab;
	
	public CaveLightSpawner () {
	}
	
	// Use this for initialization
	void Start () {
		
		Bonus[] bonuses = (Bonus[]) Object.FindObjectsOfType(typeof(Bonus));


		for(int i = 0; i < bonuses.Length; ++i) {
			Vector3 lightInitPos = bonuses[i].transform.position+new Vector3(0.0f,CaveFollowLight.generallOffset);
			GameObject light = (GameObject) Instantiate(bonusLightPrefab, lightInitPos, Quaternion.identity);

			CaveFollowLight followLight = light.GetComponent<CaveFollowLight>();


			if(followLight) {
				// Both branches start the light animated; they differ only in whether the light
				// follows the bonus.
				if(bonuses[i].gameObject.isStatic) {
					followLight.initAnimated(true);
				}
				else {
					followLight.initAnimated(true);
					followLight.followObject = bonuses[i].gameObject;
				}

				Bonus bonus = bonuses[i].GetComponent<Bonus>();
				if(bonus) {
					bonus.listener = followLight.gameObject;
				}

			}
		}

	}
}
