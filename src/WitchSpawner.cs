/*
 * Keeps the witch parked at fly x -500 until Valnerel's x passes this spawner's x. It then waits
 * showWitchAfterSeconds, measured on the game clock, places the witch just outside the left edge
 * of the main camera's view, and spawns the optional sound object. Update only advances the clock,
 * while LateUpdate runs the three-step state machine. Start needs active objects named Witch and
 * Valnerel.
 */
using UnityEngine;

public class WitchSpawner : MonoBehaviour {



    private WitchAi witch;
    private ValnerelController valnerel;

    public float showWitchAfterSeconds = 3;


    /// <summary>
    /// Defaults to WaitForValnerel, the first enum value. Once Done is reached, LateUpdate stops
    /// moving the witch.
    /// </summary>
    private InternState state;
    private float stateTime;
    private float time;

    public GameObject spawnSound;

    enum InternState {
        WaitForValnerel,
        Suspend,
        Done
    }

    // Use this for initialization
    void Start () {
        witch = GameObject.Find("Witch").GetComponent<WitchAi>();
        valnerel = GameObject.Find("Valnerel").GetComponent<ValnerelController>();
    }
	
	// Update is called once per frame
	void Update () {
        var dt = TimeEx.GameDeltaTime;
        // Sums TimeEx.GameDeltaTime, so the countdown follows that clock rather than Time.time.
        time += dt;


    }

    void LateUpdate() {
        if (state == InternState.WaitForValnerel) {
            // Once Valnerel passes the spawner in x, the countdown starts; until then the witch is
            // held at -500.
            if (CSTransform.GetX(valnerel.transform) > CSTransform.GetX(this.transform)) {
                setState(InternState.Suspend);
            }
            witch.setFlyPositionX(-500);
        } else if (state == InternState.Suspend) {
            witch.setFlyPositionX(-500);
            if (time - stateTime > showWitchAfterSeconds) {
                setState(InternState.Done);
                // The left view edge is camera x minus half the view width. For example, with
                // orthographicSize 540, aspect 16/9 and camera x 3000, the edge is 2040 and the
                // witch starts at 1840.
                witch.setFlyPositionX(CSTransform.GetX(Camera.main.transform) - Camera.main.orthographicSize * Camera.main.aspect - 200);
                if (spawnSound != null) {
                    GameObject.Instantiate(spawnSound, this.transform.position, Quaternion.identity);
                }
            }
        }
    }

    /// <summary>
    /// Stores the time of entry so the Suspend countdown starts at the moment Valnerel passes.
    /// Setting the current state again changes nothing.
    /// </summary>
    private void setState(InternState s) {
        if (state == s) {
            return;
        }
        stateTime = time;
        state = s;
    }
}
