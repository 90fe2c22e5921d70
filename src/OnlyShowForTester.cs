/*
 * On Awake, destroys this object unless a GameCore exists and reports isTester.
 */
using UnityEngine;

public class OnlyShowForTester : MonoBehaviour
{

	public void Awake ()
	{
		bool isTester = false;
	
		GameCore core = FindObjectOfType<GameCore>();
		if (core) {
			isTester = core.isTester;
		}
		

		if (!isTester) {
			Destroy(gameObject);
		}
	}
}
