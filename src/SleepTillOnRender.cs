/*
 * Keeps an object's behaviours disabled, except IInitComponent ones, until it first becomes
 * visible or gets OnInit. It then restores each one's recorded enabled state and turns itself off.
 */
using UnityEngine;
using System.Collections.Generic;

public class SleepTillOnRender : MonoBehaviour
{
	private bool sleeping = true;
	private Dictionary<MonoBehaviour, bool> initState = new Dictionary<MonoBehaviour, bool>();

	private void Start ()
	{
		
		MonoBehaviour[] behaviours = GetComponents<MonoBehaviour>();
		foreach (MonoBehaviour beha in behaviours) {
			initState.Add(beha, beha.enabled);
			if (!(beha is IInitComponent)) {
				beha.enabled = false;
			}
		}
		
		// Turns itself back on in case the loop above disabled it.
		enabled = true;
		
	}
	
	private void doWakeup() {
		if (!sleeping) {
			return;
		}

		foreach(KeyValuePair<MonoBehaviour, bool> elem in initState) {
			elem.Key.enabled = elem.Value;
		}
		enabled = false;
		sleeping = false;	
	}
	
	private void OnInit() {
		doWakeup();
	}
	
	private void OnBecameVisible()
	{
		if (sleeping) {
			doWakeup();
		}
	}
	

}
