// Stand-in for the gameplay-data upload (play statistics sent to a server that is not in this tree).
// The player's opt-in is kept in PlayerPrefs; TrySend only logs what it would send, and only with the
// opt-in. No network.
using UnityEngine;

public class PlayMatrix : MonoBehaviour
{
    const string PREF_ENABLED = "PLAYMATRIX_ENABLED";

    public static bool EnabledByUser
    {
        get { return PlayerPrefs.GetInt(PREF_ENABLED, 0) != 0; }
        set { PlayerPrefs.SetInt(PREF_ENABLED, value ? 1 : 0); }
    }

    public int sent;

    public void TrySend()
    {
        if (!EnabledByUser) return;
        sent++;
        Debug.Log("PlayMatrix: would send " + SaveGame.getCurrent().getAllSessions().Count + " sessions of gameplay data");
    }
}
