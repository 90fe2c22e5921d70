/*
 * Keeps an overlay at full size until accumulated game time passes 0.4, then over the next 0.6
 * collapses its y scale from 1 to 0 along an EaseInSine curve, and finally rests in Hide, where
 * Update only advances time. Each state's timer counts from the time recorded by setState.
 */
using UnityEngine;

public class FadeInOverlay : MonoBehaviour
{
    private enum InternState
    {
        Suspend,
        FadeIn,
        Hide,
    }

    private InternState state = InternState.Suspend;
    private float stateTime = 0;
    private float time = 0;

    RectTransform rectTrans;

    // Use this for initialization
    void Start ()
    {
        // The cast requires a RectTransform (a UI element); on a plain Transform it throws
        // InvalidCastException.
        rectTrans = (RectTransform)transform;
    }

    // Update is called once per frame
    void Update()
    {
        var deltaTime = TimeEx.GameDeltaTime;

        if (state == InternState.Suspend)
        {
            if (time - stateTime > 0.4)
            {
                setState(InternState.FadeIn);
            }
        }
        else if (state == InternState.FadeIn)
        {
            // Example: 0.3 into FadeIn gives factor 0.5; the clamp holds the scale at 0 once time
            // runs past 0.6.
            float factor = Mathf.Clamp01((time - stateTime) / 0.6f);
            CSTransform.SetScaleXY(rectTrans, 1, 1.0f - Interpolate.EaseInSine(0, 1, factor));

            if (factor >= 1)
            {
                setState(InternState.Hide);
            }
        }

        // Time is advanced only after the state checks, so the first frame sees time 0 and a state
        // set this frame starts its timer from the same value.
        time += deltaTime;
    }

    void setState(InternState s)
    {
        stateTime = time;
        state = s;
    }
}
