/*
 * Pulses a mushroom's size scale through its MushroomSizer with a sine wave. When an
 * IInitComponent is present, the pulse waits until OnInit. StartFinalWobble makes the pulse speed
 * up for just over two seconds, then turns the mushroom into a trap through
 * collisionWithValnerelObject, and it keeps pulsing afterwards. Nothing happens until StartLater
 * has read the base size at the end of the first frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WobbleMushRoom : MonoBehaviour {

    public float wobbleStrength = 1;
    public float wobbleSpeed = 1;
    private float wobbleRandom;
    private MushroomSizer sizer;

    private float startSize;

    /// <summary>
    /// Starts in Wobble. Start switches to WaitForInit only when an IInitComponent is found.
    /// </summary>
    private InternState state = InternState.Wobble;

    enum InternState {
        WaitForInit,
        Wobble,
        PrepareFinalWobble,
        DoneWobble,
    }

    private float wobbleMultiplier = 1;

    private bool isReallyStarted;
    private float stateTime;
    private float time;

	// Use this for initialization
	void Start () {
        if (GetComponent<IInitComponent>() != null) {
            state = InternState.WaitForInit;
        }
        wobbleRandom = UnityEngine.Random.Range(0, 5);
        sizer = GetComponent<MushroomSizer>();
        StartCoroutine(StartLater());
	}

    /// <summary>
    /// Reads the base size only after the first frame ends, then calls PreInit. Update is idle
    /// until isReallyStarted is set.
    /// </summary>
    private IEnumerator StartLater() {
        yield return new WaitForEndOfFrame();
        startSize = sizer.GetSizeScale();
        sizer.PreInit();
        isReallyStarted = true;
    }
	
	// Update is called once per frame
	void Update () {
        var dt = TimeEx.GameDeltaTime;

        if (!isReallyStarted || state == InternState.WaitForInit) {
            return;
        }

        // The sine term is mapped from -1..1 to 0..1, so the size ranges from startSize to
        // startSize times (1 + wobbleStrength). For example, a startSize of 1 with strength 1
        // swings between 1 and 2.
        var newSize = startSize + (Mathf.Sin(time * wobbleSpeed * wobbleMultiplier) + 1) * 0.5f * startSize * wobbleStrength;
        sizer.SetSizeScale(newSize);

        if (state == InternState.PrepareFinalWobble) {
            // Each frame adds the time elapsed since the final wobble began, times 0.01, so the
            // speed-up grows faster the longer it runs and with more frames per second.
            wobbleMultiplier += (time - stateTime) * 0.01f;
            if (time - stateTime > 2) {
                setState(InternState.DoneWobble);
            }
        }
        // The clock advances after the size is set, so the first active frame uses time 0.
        time += dt;
    }

    public void StartFinalWobble() {
        setState(InternState.PrepareFinalWobble);
    }

    private void setState(InternState s) {
        if (state == s) {
            return;
        }
        if (s == InternState.WaitForInit) {
            time = 0;
        }
        // Because setState ignores the state it is already in, the trap is triggered only once per
        // entry into DoneWobble.
        if (s == InternState.DoneWobble) {
            //turn into trap
            sizer.collisionWithValnerelObject(null);
        }
        stateTime = time;
        state = s;
    }

    //-----called by other stuff----

    public void OnInit() {
        // Leaves WaitForInit and starts the normal pulse. Called during the final wobble, it sets
        // the state back to Wobble.
        setState(InternState.Wobble);
    }
}
