/*
 * Makes the rigidbody dynamic on each Valnerel contact and spawns the sound prefab every time, not
 * just once.
 */
using UnityEngine;

[RequireComponent(typeof(DetectValnerel))]
[RequireComponent (typeof (Rigidbody2D))]
public class PhysicsOnTouch : MonoBehaviour
{
    public void collisionWithValnerelObject( GameObject valnerel ){
        gameObject.GetComponent<Rigidbody2D>().isKinematic = false;
        if(soundEffectPrefab != null)
        {
            Instantiate(soundEffectPrefab);
        }
    }

    public GameObject soundEffectPrefab;
}
