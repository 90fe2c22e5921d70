using UnityEngine;

public class OnInitDeinit : MonoBehaviour
{
    public GameObject objectToDeinit;

    /// <summary>
    /// Sends OnDeInit to objectToDeinit, when it is set.
    /// </summary>
    public void OnInit()
    {
        if (objectToDeinit)
        {
            objectToDeinit.SendMessage("OnDeInit", SendMessageOptions.DontRequireReceiver);
        }
    }
}
