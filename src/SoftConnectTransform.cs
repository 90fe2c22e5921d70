using UnityEngine;

// Syncs transform with another object, without setting it to child. Useful for different shadow effects
public class SoftConnectTransform : MonoBehaviour
{
	
	public GameObject connectedTo;
	/// <summary>
	/// Copies world position, local scale and rotation every physics step; nothing happens while no
	/// target is set.
	/// </summary>
	private void FixedUpdate ()
	{
		if (connectedTo) {
			transform.position = connectedTo.transform.position;
			transform.localScale = connectedTo.transform.localScale;
			transform.rotation = connectedTo.transform.rotation;
		}
	}
}
