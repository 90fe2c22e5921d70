// Stand-in for the app-store rating prompt ("rate this app") that the game opens after good moments.
// There is no store here: it logs that it would ask and counts the requests.
using UnityEngine;

public class RateUsLogic
{
    static RateUsLogic _instance;

    public static RateUsLogic instance
    {
        get
        {
            if (_instance == null) _instance = new RateUsLogic();
            return _instance;
        }
    }

    public int asked;

    public void OnAwesomeEvent()
    {
        asked++;
        Debug.Log("RateUs: would ask the player to rate the game");
    }
}
