using UnityEngine;

/// <summary>
/// Data for one hide switch, read by whoever handles onSwitchHide: hide sends a flying witch into
/// hiding, otherwise a hiding witch comes back; the sounds are prefabs played on the change.
/// </summary>
public class WitchSwitchHide : MonoBehaviour {

    public bool hide = true;
    public GameObject hideSound = null;
    public GameObject showSound = null;
}
