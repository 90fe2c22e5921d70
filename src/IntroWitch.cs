/*
 * Plays the Animator "grab" trigger at start and flies left at 300 per unit of fixed game time.
 * HitByFairy is accepted only while flying. It fires "hide" and switches to a fall: 400 to the
 * left, and down at a speed that climbs from 100 to 500 over the first second. The fall never
 * ends.
 */
using UnityEngine;

public class IntroWitch : MonoBehaviour
{
    private enum InternState
    {
        Fly,
        HitByFairy
    }

    private InternState state = InternState.Fly;
    private float stateTime = 0;
    private float time = 0;

    // Use this for initialization
    void Start()
    {

        GetComponent<Animator>().SetTrigger("grab");
    }

    public void HitByFairy()
    {
        if (state == InternState.Fly)
        {
            setState(InternState.HitByFairy);
        }
    }


    void FixedUpdate()
    {
        if (state == InternState.Fly)
        {
            CSTransform.SetX(transform, CSTransform.GetX(transform) - TimeEx.FixedGameDeltaTime * 300);
        }
        else if (state == InternState.HitByFairy)
        {
            float factor = Mathf.Clamp01((time - stateTime) / 1.0f);


            CSTransform.SetX(transform, CSTransform.GetX(transform) - TimeEx.FixedGameDeltaTime * 400);
            // Example: half a second after the hit, factor 0.5 gives a downward speed of 300.
            CSTransform.SetY(transform, CSTransform.GetY(transform) - TimeEx.FixedGameDeltaTime * (100 + (factor * 400)));



        }


        time += TimeEx.FixedGameDeltaTime;
    }

    void setState(InternState s)
    {
        if (s == InternState.HitByFairy)
        {
            GetComponent<Animator>().SetTrigger("hide");
        }
        stateTime = time;
        state = s;
    }
}
