/*
 * Moves the object up and down in a sine wave around its starting height, amplitude units each way
 * at amplitudePerSecond cycles per second.
 */
using System;
using UnityEngine;

public class ElevatingPlatform : MonoBehaviour
{
    public float amplitude = 4;
    public float amplitudePerSecond = 1;
    private float internTime;
    private float startY;

    void Start()
    {
        startY = this.transform.position.y;
        // Random start phase keeps platforms out of step.
        internTime = UnityEngine.Random.Range(0,100);
    }

    void Update()
    {
        float dt = TimeEx.GameDeltaTime;
        internTime += dt;
        this.transform.position = new Vector3(this.transform.position.x, startY + Mathf.Sin(internTime* Mathf.PI * 2.0f * amplitudePerSecond) * amplitude, this.transform.position.z);
    }
}
