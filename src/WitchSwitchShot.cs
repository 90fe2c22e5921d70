/*
 * Holds the settings for a shot switch, which WitchSwitchObserver passes along in onSwitchFire
 * messages.
 */
using UnityEngine;

public class WitchSwitchShot : MonoBehaviour {

    [Range(0,3000)]
    public float shootSpeed = 0;
     public GameObject shotSound = null;
     public GameObject chargeSound = null;

    public GameObject projectileLoad = null;
    public GameObject projectile = null;
}
