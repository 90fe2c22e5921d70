/*
 * Turns off 2D collision for a rendered object once it has gone more than three frames without a
 * render callback, and turns it back on the next time it is rendered. Start picks the collider
 * and, with includeChildren, gathers the child colliders. Update counts frames and disables
 * collision, while OnWillRenderObject resets the count and re-enables it. The main collider's
 * enabled flag decides whether either toggle runs.
 */
using UnityEngine;

public class CollisionMagic : MonoBehaviour {
	
	Collider2D collider;
	Collider2D[] colliderChildren;
	/// <summary>
	/// Frames since the last OnWillRenderObject call, which resets it to 0.
	/// </summary>
	int updateCountWithoutRender;
	
	public bool includeChildren;
	
	// Use this for initialization
	void Start () {
		if(GetComponent<Renderer>() == null)
		{
			Debug.LogError("CollisionMagic does not work with none-rendering objects. " + gameObject.name);
			enabled = false;
			return;
		}
		
		collider = GetComponent<Collider2D>();
		
		// With includeChildren set and no collider of its own, the first child collider stands for
		// the state that Update and OnWillRenderObject read.
		if(collider == null)
		{
			if(!includeChildren)
			{
				enabled = false;
				Debug.Log("CollisionMagic should only be applied to game object with Collider. " + gameObject.name);
				return;
			}
			collider = GetComponentInChildren<Collider2D>();
		}
		
		if(includeChildren)
		{
			// GetComponentsInChildren also returns a collider on this object itself, so in that
			// case the main collider is toggled again inside the loops.
			colliderChildren = GetComponentsInChildren<Collider2D>();
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		updateCountWithoutRender++;
		
		// The fourth Update after a render switches collision off, and checking collider.enabled
		// keeps this from repeating on every later frame.
		if(updateCountWithoutRender > 3 && collider.enabled)
		{
			collider.enabled = false;
			Debug.Log("Disable collision for " + gameObject.name);
			
			if(includeChildren)
			{
				foreach(Collider2D child in colliderChildren)
				{
					child.enabled = false;
					Debug.Log("Disable collision for " + child.gameObject.name);
				}
			}
		}
		
	}
	
	void OnWillRenderObject() 
	{
		updateCountWithoutRender = 0;
		
		if(!collider.enabled)
		{
			collider.enabled = true;
			Debug.Log("Enable collision for " + gameObject.name);
			
			if(includeChildren)
			{
				foreach(Collider2D child in colliderChildren)
				{
					child.enabled = true;
					Debug.Log("Enable collision for " + child.gameObject.name);
				}
			}
		}
		
	}
}
