/*
 * Relays a collision with the Valnerel object to every configured receiver by broadcasting
 * onGameTriggerEvent with this component, and plays the trigger sound at most once.
 */
using UnityEngine;

public class GameTriggerEvent : MonoBehaviour {


    [Tooltip("Add all game objects that shall be triggered")]
    public GameObject[] triggerReceiver;
    public GameTrigger type;
    public GameObject triggerSound;

    public enum GameTrigger {
        ValnerelTouch,
        Paused,
        TriggerActivate
    }

    public void collisionWithValnerelObject(GameObject valnerel) {
        if (triggerReceiver != null) {
            foreach (GameObject receiver in triggerReceiver) {
                receiver.BroadcastMessage("onGameTriggerEvent", this, SendMessageOptions.DontRequireReceiver);
            }

            // After the first play the field is null, so later collisions skip the sound; the
            // sound also plays only when triggerReceiver is set.
            if (triggerSound != null) {
                Instantiate(triggerSound);
                triggerSound = null; //probably not necessary but shouldn't hurt
            }
        }
    }
}
