using System;
using UnityEngine;

/// <summary>
/// One play attempt of one level. SaveGame writes and reads the fields in a fixed order; the
/// defaults are those of an attempt that has just started: endReason "UNKNOWN" until it ends
/// ("DIED", "FINISHED", "USER_RETRY", "USER_ABORT"), start time now (UTC). overwrittenPercent is
/// -1 unless a boss level sets the progress itself.
/// </summary>
public class LevelSession {
	
	public string levelName;
	public ActiveSessionMetaData activeMetaData;
	public string gameVersion;
	
	public int collectedBonus;
	public int bonusCount;
	public bool[] collectedGems = new bool[3];
	
	public float diePositionX;
	public float diePositionY;
	
	public DateTime startTime = DateTime.UtcNow;
	public DateTime endTime;
	public int numPauses;
	public TimeSpan pauseDuration;
	public string endReason = "UNKNOWN";
	public bool continued;
	
	public float avrgFPS;
	public bool discarded;
	public float finishLinePosition;
	public bool asTester;
	public bool asDemoMode;
	public float valnerelStartPositionX;
	public int overwrittenPercent = -1;
	
	/// <summary>
	/// Only sessions created in this run carry meta data; loaded ones do not.
	/// </summary>
	public bool isActiveSession {
		get { return activeMetaData != null; }
	}
	
	public bool hasFinishedLevel () {
		return endReason == "FINISHED";
	}
	
	public float getBonusPercent () {
		if (bonusCount <= 0) {
			return 0;
		}
		return 100f * collectedBonus / bonusCount;
	}
	
	/// <summary>
	/// Progress of x between start and finish line, from 0 to 100.
	/// </summary>
	public static float calculateLevelFinishPercent (float x, float startX, float finishX) {
		if (finishX <= startX) {
			return 0;
		}
		return Mathf.Clamp01((x - startX) / (finishX - startX)) * 100f;
	}
	
	/// <summary>
	/// A finished attempt counts 100, any other its death position.
	/// </summary>
	public float getLevelFinishPercent () {
		if (overwrittenPercent >= 0) {
			return overwrittenPercent;
		}
		if (hasFinishedLevel()) {
			return 100;
		}
		return calculateLevelFinishPercent(diePositionX, valnerelStartPositionX, finishLinePosition);
	}
	
	public float getLevelFinishPercent (float currentHeroX) {
		if (overwrittenPercent >= 0) {
			return overwrittenPercent;
		}
		return calculateLevelFinishPercent(currentHeroX, valnerelStartPositionX, finishLinePosition);
	}
	
	public int getLevelFinishPercentAsInt () {
		return (int)getLevelFinishPercent();
	}
	
	/// <summary>
	/// Boss levels measure progress by the witch's lost life, not by position.
	/// </summary>
	public void InitAsBossLevel () {
		overwrittenPercent = 0;
	}
	
	public void UpdateBossLevelProgress (int progressPercent) {
		overwrittenPercent = progressPercent;
	}
}
