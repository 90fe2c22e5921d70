/*
 * A per-level queue that puts added objects to sleep and wakes them in order of x minus xOffset,
 * as the camera's right edge plus 100 units passes them. getLevelInstance returns the existing
 * instance or creates one on a new object. Adding marks the queue dirty, so the next Update
 * re-sorts it and rescans from the start.
 */
using UnityEngine;
using System.Collections.Generic;

public class WaitForValnerelQueue : MonoBehaviour
{
	

	
	public static WaitForValnerelQueue getLevelInstance() {
	
		WaitForValnerelQueue queue = FindObjectOfType<WaitForValnerelQueue>();
		if (queue) {
			return queue;
		}
		GameObject qobj = new GameObject("_waitForValnerelQueue");
		queue = qobj.AddComponent<WaitForValnerelQueue>();
		
		return queue;
		
	}

	private const float activationBorder = 100.0f;
	private List<WaitForValnerelElement> queue = new List<WaitForValnerelElement>(100);
	private bool dirtyQueue = false;
	private int nextIndex = 0;



	public void Add(GameObject obj) {
		WaitForValnerelElement el = obj.GetComponent<WaitForValnerelElement>();
		if (!el) {
			el = obj.AddComponent<WaitForValnerelElement>();
		}
		// do not watch visibility before timer activates it!
		if (obj.GetComponent<SleepTillOnRender>()) {
			GameObject.Destroy(obj.GetComponent<SleepTillOnRender>());
		}
		queue.Add(el);
		el.Sleep();
		dirtyQueue = true;
	}
	

	private void SortQueue() {
		
		int i = 0;
		while (i < queue.Count) {
			// Destroyed elements test false and are dropped before sorting.
			if (!queue[i]) {
				queue.RemoveAt(i);
			} else {
				i++;
			}
		}
		
		// The difference is cast to int, so keys less than one unit apart compare equal.
		queue.Sort (delegate(WaitForValnerelElement a, WaitForValnerelElement b) { return 
				((int)((CSTransform.GetX(a.transform) - a.xOffset) - (CSTransform.GetX(b.transform) - b.xOffset)) ); });
	}
	
	


	void Update() {
		if (dirtyQueue) {
			SortQueue();
			// Rescanning from 0 visits already woken elements again.
			nextIndex = 0;
			dirtyQueue = false;
		}
		
		Camera cam = Camera.main;
		float halfViewWidth =  cam.aspect * cam.orthographicSize;

		float rightBorder = CSTransform.GetX(cam.transform) + halfViewWidth + activationBorder;
	
		
		// Sorted order lets the scan stop at the first element still beyond the border. For
		// example, camera x 1000 with a half view of 533 puts the border at 1633, so an element at
		// x 1700 with xOffset 100 wakes.
		while (nextIndex < queue.Count) {
			WaitForValnerelElement el = queue[nextIndex];
			if (rightBorder > (CSTransform.GetX(el.transform) - el.xOffset)) {
				el.Wakeup();
				nextIndex++;
			} else {
				break;
			}
		}
	}
	

}
