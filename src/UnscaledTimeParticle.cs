/*
 * Advances the particle system by real time while timeScale is below 0.01, so effects keep moving
 * during a near pause.
 */
using UnityEngine;

public class UnscaledTimeParticle : MonoBehaviour {

    ParticleSystem ps;

	void Start () {
        ps = GetComponent<ParticleSystem>();		
	}
	
	void Update () {
        if (Time.timeScale < 0.01f) {
            ps.Simulate(Time.unscaledDeltaTime, withChildren: true, restart: false);
        }
	}
}
