/*
 * Each physics step sets the y scale to a sine pulse between the starting y scale and that value
 * times (1 + wobbleStrength), keeping x unchanged. When randomstart is set, a random extra from 0
 * to wobbleSpeed is added to the speed, so objects pulse at different rates. For example, a
 * wobbleSpeed of 1 gives rates from 1 to 2.
 */
using System;
using UnityEngine;

public class WobbleScale : MonoBehaviour {
    public float wobbleStrength = 1;
    public float wobbleSpeed = 1;
    public bool randomstart = true;
    private float wobbleRandom;
    private float startScale;

    // Use this for initialization
    void Start () {
        if (randomstart)
        {
            wobbleRandom = UnityEngine.Random.Range(0f, wobbleSpeed);
        }
        startScale = CSTransform.GetScaleY(this.transform);
    }
	
	void FixedUpdate () {
        // Uses Time.fixedTime, so every instance is driven by the same clock and differs only in
        // speed.
        var newScale = startScale + (Mathf.Sin(Time.fixedTime * (wobbleSpeed+wobbleRandom)) + 1) * 0.5f * startScale * wobbleStrength;
        CSTransform.SetScaleXY(this.transform, CSTransform.GetScaleX(this.transform), newScale);
    }
}
