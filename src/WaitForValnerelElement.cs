using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Puts its object into the level's WaitForValnerelQueue: the object's other scripts sleep until the
/// camera's right edge comes near x - xOffset, then wake and get "OnInit".
/// </summary>
public class WaitForValnerelElement : MonoBehaviour, IInitComponent
{
	public float xOffset = 0.0f;

	private Dictionary<MonoBehaviour, bool> sleepState = new Dictionary<MonoBehaviour, bool>();

	// In Awake, so the queue sleeps the object (and drops a SleepTillOnRender) before its scripts start.
	void Awake()
	{
		WaitForValnerelQueue.getLevelInstance().Add(gameObject);
	}

	/// <summary>
	/// Disables every other script of the object, except those that send OnInit themselves.
	/// </summary>
	public void Sleep()
	{
		foreach (MonoBehaviour beha in GetComponents<MonoBehaviour>()) {
			if (beha == this || beha is IInitComponent || sleepState.ContainsKey(beha)) {
				continue;
			}
			sleepState.Add(beha, beha.enabled);
			beha.enabled = false;
		}
	}

	/// <summary>
	/// Restores the scripts as Sleep found them and sends them OnInit.
	/// </summary>
	public void Wakeup()
	{
		foreach (KeyValuePair<MonoBehaviour, bool> elem in sleepState) {
			if (elem.Key) {
				elem.Key.enabled = elem.Value;
			}
		}
		sleepState.Clear();
		enabled = false;
		SendMessage("OnInit", SendMessageOptions.DontRequireReceiver);
	}
}
