using UnityEngine;

public class OnInitDeinit : MonoBehaviour
{
    public GameObject objectToDeinit;

    /// <summary>
    /// Only sends OnDeInit when objectToDeinit is set, and sends it to this GameObject.
    /// </summary>
    public void OnInit()
    {
        if (objectToDeinit)
        {
            gameObject.SendMessage("OnDeInit", SendMessageOptions.DontRequireReceiver);
        }
    }
}
