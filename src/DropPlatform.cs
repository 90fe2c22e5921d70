/*
 * Runs a platform that can bob along a jittered direction and spin until a Valnerel object touches
 * it. After that touch it either drops at once or is lowered for dropAfterTime seconds before its
 * rigidbody becomes dynamic. Per-instance jitter is applied once in Start. The touch and drop
 * sounds are each spawned at most once, because their prefab fields are cleared after use.
 */
using System;
using UnityEngine;

[RequireComponent (typeof (DetectValnerel))]
[RequireComponent (typeof (Rigidbody2D))]
public class DropPlatform : MonoBehaviour
{
    public float dropAfterTime = 0.5f;
    private float startY = 0;

	public GameObject touchSound;
	public GameObject dropSound;
    /// <summary>
    /// Fixed-time moment when the drop happens; -1 means not touched yet.
    /// </summary>
    private float touchTime = -1.0f;

    // elevating
	public bool elevating = false;
    public float elevatingDistance = 10;
    public float elevatingDistanceJitter = 10;
    public Vector2 elevatingDir = new Vector2(0,1);
    public float elevatingDirJitter = 0;

    public float elevationCyclePerSecond = 1;
    private float elevationTime = 0.0f;
    bool prepareDropped = false;

    // Rotating
	public bool rotating = false;
    public float rotationPerSecond = 1.0f;
    public float rotationJitter = 0.0f;
    private Vector2 startPos;
    private float rotationZ;
    private float rotationTime;

    void Start()
    {
        startY = transform.position.y;

        startPos = (Vector2)transform.position;

        // Rotates the normalized direction by a random angle in [-jitter/2, jitter/2], so a jitter
        // of 20 gives up to 10 degrees either way.
        Quaternion rotation = Quaternion.Euler(0, 0, -elevatingDirJitter*0.5f + UnityEngine.Random.Range(0, elevatingDirJitter));
        elevatingDir = (rotation * (Vector3)elevatingDir.normalized);
        elevatingDistance += UnityEngine.Random.Range(0, elevatingDistanceJitter);

        // The jitter adds speed with the same sign as the base rate, so a negative rate spins
        // faster in its own direction.
        rotationPerSecond = rotationPerSecond + UnityEngine.Random.Range(0, rotationJitter)*Mathf.Sign(rotationPerSecond);
        rotationZ = transform.localRotation.eulerAngles.z;
    }

    void Update()
    {
        float dt = TimeEx.GameDeltaTime;
        if ( touchTime > -1.0f )
        {
			if(Time.fixedTime >= touchTime){
				gameObject.GetComponent<Rigidbody2D>().isKinematic = false;
				if(dropSound != null){
					Instantiate(dropSound);
					dropSound = null;
				}
			}else {
				float sinkDepth = 10.0f-Interpolate.Linear(0, 10.0f, touchTime - Time.fixedTime , dropAfterTime);
				transform.position = new Vector3( transform.position.x, startY - sinkDepth , transform.position.z );
			}

        }


        // prepareDropped stops bobbing and spinning after a touch, so the sinking code alone sets
        // the position.
        if( prepareDropped == false )
        {
			if(elevating){
	            elevationTime += dt;
	            Vector2 delta= (elevatingDir * ( Mathf.Sin(elevationCyclePerSecond*elevationTime*Mathf.PI*2.0f) * 0.5f * elevatingDistance));
	            transform.position = startPos + delta;
			}

			if(rotating){
                rotationZ += rotationPerSecond * dt;

                Quaternion rotation = Quaternion.Euler(0, 0, -rotationZ);
                transform.localRotation = rotation;
            }
        }
    }

    public void collisionWithValnerelObject( GameObject valnerel ){
        // A pending delayed drop ignores further touches.
        if(touchTime >= 0.0f)
            return;


        if (dropAfterTime <= 0.0f) {
            gameObject.GetComponent<Rigidbody2D>().isKinematic = false;
			prepareDropped = true;

			if(dropSound != null){
				Instantiate(dropSound);
				dropSound = null;
			}
        } else {
            touchTime = Time.fixedTime + dropAfterTime;
			prepareDropped = true;

			if (touchSound != null) {
                Instantiate(touchSound);
				touchSound = null;
			}
        }
    }
}
