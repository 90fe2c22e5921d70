using System;
using System.Collections.Generic;

/// <summary>
/// Statistics of one level, built by SaveGame.getLevelOverview from its sessions. The bonus
/// record is that of the best finished session.
/// </summary>
public class LevelOverview {
	public bool levelFinished;
	public int numPlayed;
	public int numFinish;
	public int numAttemptsToFinish;
	public int numDeathOrRetry;
	public int numDeath;
	public int maxCollectedBonus;
	public int bonusCount;
	public int score;
	public bool[] collectedGems = new bool[3];
	public List<LevelSession> dieSessions = new List<LevelSession>();
	public LevelSession farestDieSession;
	public TimeSpan playTime;
	public DateTime lastPlayed;
	
	/// <summary>
	/// 100 once finished, else the farthest death's progress.
	/// </summary>
	public float getFinishPercent () {
		if (levelFinished) {
			return 100;
		}
		if (farestDieSession != null) {
			return farestDieSession.getLevelFinishPercent();
		}
		return 0;
	}
	
	public float getBonusPercent () {
		if (bonusCount <= 0) {
			return 0;
		}
		return 100f * maxCollectedBonus / bonusCount;
	}
}
