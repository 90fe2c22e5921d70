using UnityEngine;

public class IntroRunningValnerel : MonoBehaviour 
{

    // Use this for initialization
    void Start()
    {

    }
}
