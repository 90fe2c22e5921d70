/*
 * Makes a falling stone that replaces itself with a fresh copy of respawnPrefab at its starting x
 * and z. The copy appears at a random height and keeps the original scale. Replacement happens
 * when the stone drops below lowerRespawnBorder, when its Rigidbody2D goes to sleep, or when it
 * has stopped moving for more than 60 frames after once moving fast. A hit on an object named
 * guardEnemy that is harder than powerToHurt notifies the guard's parent and starts the final
 * wobble of every mushroom under WobbleMushrooms.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class FallStones : MonoBehaviour {

    public int respawnY;
    public int respawnRandom;
    public int lowerRespawnBorder;
    /// <summary>
    /// Determines if a collision was threatning enough to kill the noory
    /// </summary>
    public float powerToHurt = 300;

    public GameObject respawnPrefab;

    private Vector3 startPos;
    private Vector3 scale;
    /// <summary>
    /// First is true until the first Update has stored lastPos, so no distance is measured against
    /// the zero vector.
    /// </summary>
    private bool first = true;
    private Vector3 lastPos;
    private int sameCount;

    /// <summary>
    /// Stays false until one frame moves the stone at least 2 units. This keeps a stone resting at
    /// its start from counting as stuck.
    /// </summary>
    private bool movedAtAll;

    // Use this for initialization
    void Start () {
		startPos = transform.position;
        scale = transform.localScale;
	}
	
	void FixedUpdate () {
        // Only in this branch is the whole old stone object removed. The other respawn paths
        // remove just this component and leave the stone lying in the scene.
        if (CSTransform.GetY(this.transform) < lowerRespawnBorder)
        {
            respawn();
            Destroy(gameObject);
            return;
        }
        // Respawn disables this component, so a sleeping body triggers only one new stone.
        if (GetComponent<Rigidbody2D>().IsSleeping())
        {
            respawn();
        }
    }


    void Update()
    {
        if (!first)
        {
            // Each frame that moves less than 1 unit adds to sameCount once the stone has moved at
            // all. Any frame moving 1 unit or more resets the count. The 61st still frame in a row
            // respawns, so the delay depends on the frame rate.
            if ((lastPos - this.transform.position).magnitude < 1.0f)
            {
                if (movedAtAll)
                {
                    sameCount++;
                    if (sameCount > 60)
                    {
                        respawn();
                    }
                }
            }
            else
            {
                sameCount = 0;
            }
            if ((lastPos - this.transform.position).magnitude >= 2.0f)
            {
                movedAtAll = true;
            }
        }
        lastPos = this.transform.position;
        first = false;
    }

    private void respawn()
    {
        // Both bounds are ints, so Random.Range uses its integer overload, which excludes the
        // upper bound. For example, respawnY 800 and respawnRandom 100 give a whole number from
        // 800 to 899; with respawnRandom 0 the height is exactly respawnY.
        var stone = Instantiate(respawnPrefab, new Vector3(startPos.x, UnityEngine.Random.Range(respawnY, respawnY+respawnRandom), startPos.z) , Quaternion.identity);
        stone.transform.localScale = scale;
        // Destroys only this component, so the old stone object stays in the scene; disabled at
        // once, so no other step of this frame spawns a second stone.
        enabled = false;
        Destroy(this);
    }

   
    /// <summary>
    /// Only an object named exactly guardEnemy counts. The guard must have a parent, and an active
    /// WobbleMushrooms object must exist, or the calls below throw.
    /// </summary>
    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.name == "guardEnemy")
        {
            float power = collision.relativeVelocity.magnitude;
            // The hit strength is the relative speed of the two bodies. With the default
            // powerToHurt of 300, a hit at 250 only logs, while one at 350 triggers the mushrooms.
            if (power > powerToHurt)
            {
                Debug.Log("HURTS!");
                collision.gameObject.transform.parent.SendMessage("OnInit", SendMessageOptions.DontRequireReceiver);

                GameObject group = GameObject.Find("WobbleMushrooms");
                var mushrooms = group.GetComponentsInChildren<WobbleMushRoom>();
                foreach (var mushroom in mushrooms)
                {
                    // StartFinalWobble speeds each mushroom's pulse for about two seconds and then
                    // turns it into a trap.
                    mushroom.StartFinalWobble();
                }
            } else
            {
                Debug.Log("TOO SOFT!");
            }
        }
    }
}
