using UnityEngine;

/// <summary>
/// Only moves horizontally and removes itself after it has left the view, no collision is used
/// </summary>
public class IntroFakeParallax : MonoBehaviour {

    public float PixelPerSeconds = 0;

    private bool wasVisible = false;
	
	// Update is called once per frame
	void FixedUpdate () {

        // Moves by the fixed step, not the game time scale.
        transform.position += new Vector3(PixelPerSeconds * Time.fixedDeltaTime, 0, 0);
	}

    void OnBecameVisible()
    {
        wasVisible = true;
    }

    void OnBecameInvisible()
    {
        // Only destroyed after having been seen, so objects spawned off screen survive until they
        // scroll into view.
        if (wasVisible)
        {
            Destroy(gameObject);
        }

    }
}
