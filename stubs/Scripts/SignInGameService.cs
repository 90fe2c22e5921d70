// Stand-in for the platform sign-in game service (leaderboards and achievements of the phone's game
// service) that the game reaches through IValnerelGameService. No network: connecting succeeds half a
// second later, reports are kept in memory so they can be read back, the show*Ui calls only log.
using System.Collections.Generic;
using UnityEngine;

public class SignInGameService : IValnerelGameService
{
    const float CONNECT_SECONDS = 0.5f;

    ConnectState state = ConnectState.None;
    float connectStarted;

    // Achievement progress by id ("level_3", "bonus_3", "extra_1"); a service keeps the best value.
    public readonly Dictionary<string, int> achievements = new Dictionary<string, int>();
    public int bestScore;
    public int bestCatchcount;

    public ConnectState getConnectState()
    {
        if (state == ConnectState.ConnectingInProgress && Time.unscaledTime - connectStarted >= CONNECT_SECONDS)
        {
            state = ConnectState.Connected;
            Debug.Log("Game service: connected");
        }
        return state;
    }

    public void connect()
    {
        if (getConnectState() == ConnectState.Connected) return;
        state = ConnectState.ConnectingInProgress;
        connectStarted = Time.unscaledTime;
        Debug.Log("Game service: connecting");
    }

    public void disconnect()
    {
        state = ConnectState.None;
        Debug.Log("Game service: disconnected");
    }

    public void showAchievementUi() { Debug.Log("Game service: show achievements"); }
    public void showScoreUi() { Debug.Log("Game service: show score leaderboard"); }
    public void showCatchcountUi() { Debug.Log("Game service: show catch count leaderboard"); }

    public void reportScore(int score)
    {
        bestScore = System.Math.Max(bestScore, score);
        Debug.Log("Game service: score " + score);
    }

    public void reportCatchcount(int catchCount)
    {
        bestCatchcount = System.Math.Max(bestCatchcount, catchCount);
        Debug.Log("Game service: catch count " + catchCount);
    }

    public void reportLevelAchievement(int level, int percent) { report("level_" + level, percent); }
    public void reportLevelBonusAchievement(int level, int percent) { report("bonus_" + level, percent); }
    public void reportExtraLevelAchievement(int bonusLevel, int percent) { report("extra_" + bonusLevel, percent); }

    public int getLevelAchievementProgress(int level) { return progress("level_" + level); }
    public int getLevelBonusAchievementProgress(int level) { return progress("bonus_" + level); }
    public int getExtraLevelAchievementProgress(int bonusLevel) { return progress("extra_" + bonusLevel); }

    public void resetAllAchievements()
    {
        achievements.Clear();
        Debug.Log("Game service: achievements reset");
    }

    void report(string id, int percent)
    {
        achievements[id] = System.Math.Max(progress(id), percent);
        Debug.Log("Game service: achievement " + id + " " + percent + "%");
    }

    int progress(string id)
    {
        int value;
        return achievements.TryGetValue(id, out value) ? value : 0;
    }
}
