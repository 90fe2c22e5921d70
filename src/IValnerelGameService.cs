/// <summary>
/// The platform game service (leaderboards "score" and "catchcount", one achievement per level,
/// its bonus and each bonus level). Connecting is asynchronous: callers poll getConnectState.
/// Achievement progress is a percentage from 0 to 100; level -1 (a bonus run) has none.
/// </summary>
public interface IValnerelGameService {
	ConnectState getConnectState ();
	void connect ();
	void disconnect ();
	
	void showAchievementUi ();
	void showScoreUi ();
	void showCatchcountUi ();
	
	void reportScore (int score);
	void reportCatchcount (int catchCount);
	void reportLevelAchievement (int level, int percent);
	void reportLevelBonusAchievement (int level, int percent);
	void reportExtraLevelAchievement (int bonusLevel, int percent);
	
	int getLevelAchievementProgress (int level);
	int getLevelBonusAchievementProgress (int level);
	int getExtraLevelAchievementProgress (int bonusLevel);
	
	void resetAllAchievements ();
}
