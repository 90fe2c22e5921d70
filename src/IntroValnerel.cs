/*
 * Bobs the object up and down by 3 around the local y it had in Start, completing two sine cycles
 * per unit of fixed game time while in its only state.
 */
using UnityEngine;

public class IntroValnerel : MonoBehaviour 
{

    private enum InternState
    {
        FlyCaptured
    }

    private InternState state = InternState.FlyCaptured;
    private float stateTime = 0;
    private float time = 0;

    private float localYPosition = 0;

    // Use this for initialization
    void Start()
    {
        localYPosition = transform.localPosition.y;
    }

	// Update is called once per frame
    void FixedUpdate()
    {
        if (state == InternState.FlyCaptured)
        {
            var position = transform.localPosition;
            // Example: at time 0.125 the sine argument is pi/2, so y sits 3 above its start.
            position.y = localYPosition + Mathf.Sin(time * Mathf.PI * 2 * 2) * 3f;
            transform.localPosition = position;

        }
        
        time += TimeEx.FixedGameDeltaTime;
    }

    void setState(InternState s)
    {
        stateTime = time;
        state = s;
    }


}
