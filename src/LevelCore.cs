/*
 * Runs one play session of a level and reports how it ended. Start looks up the scene's GameCore,
 * loads the saved overview for the level, and records the game service's achievement progress and
 * whether the level group's bonus level was already open. It then fills the session with the bonus
 * count and positions, and sends OnLevelCoreDone to sibling components. Each way of ending the
 * session (finish, death, retry, abort) sets its end time and reason, reports any gain to the game
 * service, sets recentRecordChangeState and hands the session to GameCore. Without a GameCore it
 * works on a local LevelSession and reloads the current scene instead of switching levels. Pausing
 * sets Time.timeScale to zero and adds the wall-clock pause length to the session, which
 * getPlayTime subtracts.
 */
using System;
using UnityEngine;



public class LevelCore : MonoBehaviour
{
	/// <summary>
	/// Wall-clock start of the current pause; resumeGameAfterPause turns it into a duration.
	/// </summary>
	private DateTime pauseStarted;
	private bool paused;
	private GameCore core;
	[HideInInspector]
	public LevelOverview levelSessionOverview;
	/// <summary>
	/// Set when a finish counts as special: a bonus level, the world's last level, a newly opened
	/// bonus level, or a long streak of failed attempts. Nothing in this class sets it back to
	/// false.
	/// </summary>
	public bool AwesomeEvent { get; private set;}
	
	public enum GameRecordChangeState{
		None, ImprovedLevelProgress, FinishedFirstTime, ImprovedBonusProgress, FinishedAll
	}
	
	/// <summary>
	/// What the last end of session improved; it stays None until onLevelFinished or onValnerelDied
	/// sets it.
	/// </summary>
	GameRecordChangeState recentRecordChangeState;
	bool recentRecordChangeStateInSyncWithGameService;
	/// <summary>
	/// What this session could still improve, decided once in Start from the saved overview.
	/// </summary>
	GameRecordChangeState potentialRecordChange;
	LevelSession interCurrentSession;
	bool achievedBonusLevel;
	bool wasBonusLevelAvailableBefore;
	/// <summary>
	/// Achievement progress read in Start, or -1 when there is no GameCore;
	/// checkGameServiceAchievementChange compares fresh values against these two.
	/// </summary>
	int gameServiceAchievementProgress=-1;
	int gameServiceAchievementBonusProgress=-1;
	
	void Awake()
	{
		Application.targetFrameRate = 60;
	}
	
	
	void Start()
	{
		GameObject gameCoreObj = GameObject.Find("GameCore");
		core = gameCoreObj==null ? null : gameCoreObj.GetComponent<GameCore>();
		if (core != null)
		{
			levelSessionOverview = core.saveGame.getLevelOverview(core.getCurrentLevelName(), core.lastPlayedLevel);
			determineBonusLevelAchievability();
			// A bonus level's progress is its extra-level achievement, which checkGameServiceAchievementChange
			// compares against.
			gameServiceAchievementProgress = core.lastPlayedLevelWasBonusLevel
				? core.gameService.getExtraLevelAchievementProgress(core.lastPlayedBonusLevel)
				: core.gameService.getLevelAchievementProgress(core.lastPlayedLevel);
			gameServiceAchievementBonusProgress = core.gameService.getLevelBonusAchievementProgress(core.lastPlayedLevel);
			
			// An unfinished level can improve its progress, and a finished level with missing
			// bonus can improve its bonus. A level finished with every bonus leaves the value at
			// None.
			if (!levelSessionOverview.levelFinished)
			{
				potentialRecordChange = GameRecordChangeState.ImprovedLevelProgress;
			}
			else
			{
				
				if (levelSessionOverview.maxCollectedBonus < levelSessionOverview.bonusCount){
					potentialRecordChange = GameRecordChangeState.ImprovedBonusProgress;
				}
			}
		}
		else
		{
			// With no GameCore in the scene, the session and overview are blank local objects, so
			// none of the reporting paths below run.
			interCurrentSession = new LevelSession();
			levelSessionOverview = new LevelOverview();
		}
		
		
		System.GC.Collect();
		fetchLevelInfo();
		// SendMessage reaches components on this GameObject, such as LevelInit and
		// OverwriteGameOptions, which require LevelCore. By this point the session and overview
		// are filled. DontRequireReceiver means no error when nothing handles it.
		SendMessage("OnLevelCoreDone", SendMessageOptions.DontRequireReceiver);

		if (GlobalGameOptions.getGlobalGameOptions().PerformanceDisableSpine)
		{
			// With the option on, every SkeletonAnimator found gets a DebugDisableSpine component.
			SkeletonAnimator[] animators = FindObjectsOfType<SkeletonAnimator>();
			foreach (var animator in animators)
			{
				animator.gameObject.AddComponent<DebugDisableSpine>();
			}
		}
	}
	
	void determineBonusLevelAchievability()
	{
		if (core == null)
		{
			return;
		}
		WorldOverview worldOverview = core.saveGame.getWorldOverview("Stage_1");
		// Integer division puts levels 1 to NUM_LEVELS_PER_GROUP in group 0, the next block in
		// group 1, and so on. lastPlayedLevel is 1-based here.
		int levelGroup = (core.lastPlayedLevel-1)/SaveGame.NUM_LEVELS_PER_GROUP;
		// Taken before play, so onLevelFinished can tell a bonus level opened by this run from one
		// that was already open.
		wasBonusLevelAvailableBefore = worldOverview.levelGroupBonusLevel[levelGroup];
	}
	
	/// <summary>
	/// Every session read and write in this class goes through here, so it lands in GameCore's
	/// session when one exists.
	/// </summary>
	public LevelSession currentSession
	{
		get{ 
			return (core==null) ? interCurrentSession : core.currentSession;
		}
	}
	
	public TimeSpan getPlayTime()
	{
		TimeSpan playTime;
		// "UNKNOWN" marks a running session, so time counts up to now. For example, a start at
		// 10:00:00 and a finish at 10:05:00 with 30 s of pauses gives 4:30.
		if (currentSession.endReason != "UNKNOWN") {
			playTime = currentSession.endTime-currentSession.startTime;
			playTime -= currentSession.pauseDuration;
		} else {
			playTime = DateTime.UtcNow - currentSession.startTime;
			playTime -= currentSession.pauseDuration;
		}
		return playTime;
	}
	
	public void OnGlobalBonusCountChange()
	{
		// Total is what has been collected plus what the remaining Bonus objects still hold. For
		// example, 3 collected and objects holding 2 and 1 give 6. It is rebuilt on each call, so
		// nothing is counted twice.
		currentSession.bonusCount = currentSession.collectedBonus;

		Bonus[] bonus = (Bonus[])FindObjectsOfType(typeof(Bonus));
		for(int i=0; i<bonus.Length; i++) 
		{
			currentSession.bonusCount += bonus[i].getNumBonus();
		}
	}
	
	public void OnGlobalLevelReinit()
	{
		fetchLevelInfo();
	}
	
	void fetchLevelInfo()
	{
		OnGlobalBonusCountChange();
		Finishline finishLine = FindObjectOfType(typeof(Finishline)) as Finishline;
		if (finishLine!=null)
		{
			// If the finish line or the character is missing, the session keeps its earlier value.
			currentSession.finishLinePosition = finishLine.transform.GetX();
		}
		ValnerelController valnerelController = FindObjectOfType(typeof(ValnerelController)) as ValnerelController;
		if (valnerelController!=null)
		{
			currentSession.valnerelStartPositionX = valnerelController.transform.GetX();
		}
	}
	
	public GameCore getCore()
	{
		return core;
	}
	
	public void onLevelFinished()
	{
		currentSession.endReason = "FINISHED";
		currentSession.endTime = DateTime.UtcNow;
		if (core!=null)
		{
			// Only on the first ever finish is 100 percent reported; testers never report.
			if (!levelSessionOverview.levelFinished && !core.isTester)
			{
				if (core.lastPlayedLevelWasBonusLevel)
				{
					core.gameService.reportExtraLevelAchievement(core.lastPlayedBonusLevel, 100);
				}
				else
				{
					core.gameService.reportLevelAchievement(core.lastPlayedLevel, 100);
				}
				recentRecordChangeState = GameRecordChangeState.FinishedFirstTime;
				checkGameServiceAchievementChange();
			}

			// Bonus is reported only when this run beats the saved best. FloorToInt turns 66.7
			// into 66.
			if (levelSessionOverview.getBonusPercent() < currentSession.getBonusPercent()
				&& !core.isTester)
			{
				int bonusPercentRounded = Mathf.FloorToInt(currentSession.getBonusPercent());
				bool allBonusCollected = currentSession.collectedBonus == currentSession.bonusCount;
				if (core.lastPlayedLevelWasBonusLevel)
				{
					core.gameService.reportExtraLevelAchievement(core.lastPlayedBonusLevel, bonusPercentRounded);
				}
				else
				{
					core.gameService.reportLevelBonusAchievement(core.lastPlayedLevel, bonusPercentRounded);
				}
				// FinishedAll replaces FinishedFirstTime. A partial bonus gain replaces it only if
				// the level was already finished at Start, so a first finish with some bonus stays
				// FinishedFirstTime.
				if (allBonusCollected)
				{
					recentRecordChangeState = GameRecordChangeState.FinishedAll;
				}
				else if (levelSessionOverview.levelFinished)
				{
					recentRecordChangeState = GameRecordChangeState.ImprovedBonusProgress;
				}
				
				WorldOverview worldOverview = core.saveGame.getWorldOverview("Stage_1");
				
				// If the group's flag went from false at Start to true now, this run opened the
				// bonus level.
				if (!wasBonusLevelAvailableBefore)
				{
					// level groups are sorted in blocks of 6
					int levelGroup = (core.lastPlayedLevel-1)/SaveGame.NUM_LEVELS_PER_GROUP;
					if (worldOverview.levelGroupBonusLevel[levelGroup])
					{
						achievedBonusLevel = true;
						AwesomeEvent = true;
					}
				}
				
				core.gameService.reportScore(worldOverview.score);
				checkGameServiceAchievementChange();
			}

			core.onLevelSessionEnded();
			
			// The branches are checked in order, and only the last one runs the streak check. The
			// |= keeps a true already set by an opened bonus level. Errors in the check are logged
			// and leave AwesomeEvent unchanged.
			if (core.lastPlayedLevelWasBonusLevel)
			{
				AwesomeEvent = true;
			}
			else if (core.lastPlayedLevel==SaveGame.NUM_LEVELS_PER_WORLD)
			{
				AwesomeEvent = true;
			}
			else if (core.lastPlayedLevel>3 && PlayerPrefs.GetInt("STARTED", 0) > 1)
			{
				try
				{
					AwesomeEvent |= IsRunAwesome();
				}
				catch(Exception ex)
				{
					Debug.LogError("Error in awesomerun detection!");
					if (ex!=null)
					{
						Debug.LogException(ex);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Walks back through earlier sessions via activeMetaData.lastLevelSession, at most 100 steps.
	/// Each earlier attempt at this level that did not finish is counted. Sessions of other levels
	/// are passed over, but a fourth one in a row ends the walk. Returns true when more than 10
	/// unfinished attempts were found and the saved overview shows the level never finished. For
	/// example, 11 failed attempts with at most 3 other sessions between any two of them gives
	/// true.
	/// </summary>
	private bool IsRunAwesome()
	{
		LevelSession session = currentSession;
		
		//how deep did we start from (retries)
		int numRetries = -1;
		
		//count slow retries (retries without score per level)
		int numRetriesWithoutPerformance = 0;
		
		int sameLevelRetries = 0;
		
		for(int i=0; i<100; i++) //safety iterations
		{
			if (session==null || session.activeMetaData==null || session.activeMetaData.lastLevelSession==null)
			{
				break;
			}
			if (session.activeMetaData.lastLevelSession.levelName==currentSession.levelName)
			{
				sameLevelRetries=0;
				if (!session.activeMetaData.lastLevelSession.hasFinishedLevel())
				{
					numRetriesWithoutPerformance++;
				}
				numRetries++;
			}
			else
			{
				sameLevelRetries++;
				if (sameLevelRetries>3)
				{
					break;
				}
			}
			session = session.activeMetaData.lastLevelSession;
		}
		
		if (numRetriesWithoutPerformance>10 && !levelSessionOverview.levelFinished)
		{
			return true;
		}
		
		return false;
	}

	public void onValnerelDied(float x, float y, string reason)
	{
		currentSession.endTime = DateTime.UtcNow;
		// The death reason becomes the session's endReason, next to the death position.
		currentSession.endReason = reason;
		currentSession.diePositionX = x;
		currentSession.diePositionY = y;
		
		
		if (core!=null)
		{
			if (currentSession.getLevelFinishPercent()>levelSessionOverview.getFinishPercent()
				&& !core.isTester)
			{
				// The cast truncates, so 47.9 percent is reported as 47. This happens only when
				// the run beats the saved best and the player is not a tester.
				int percentRounded = (int)currentSession.getLevelFinishPercent();
				if (core.lastPlayedLevelWasBonusLevel)
				{
					core.gameService.reportExtraLevelAchievement(core.lastPlayedBonusLevel, percentRounded);
				}
				else
				{
					core.gameService.reportLevelAchievement(core.lastPlayedLevel, percentRounded);
				}
				recentRecordChangeState = GameRecordChangeState.ImprovedLevelProgress;
				checkGameServiceAchievementChange();
			}
			// The death count is reported on every death, read from the current save's world
			// overview.
			core.gameService.reportCatchcount(SaveGame.getCurrent().getWorldOverview("Stage_1").numDeaths);
			core.onLevelSessionEnded();
		}
	}
	
	public GameRecordChangeState getRecentRecordChangeState()
	{
		return recentRecordChangeState;
	}
	
	public GameRecordChangeState getPotentialRecordChange()
	{
		return potentialRecordChange;
	}
	
	public bool improvingLevelProgress()
	{
		// Uses the character's present x, so the answer changes during play; it is true only for a
		// level never finished.
		float heroX = GlobalGameOptions.getGlobalGameOptions().MainCharacter.transform.GetX();
		if (!levelSessionOverview.levelFinished 
		    && levelSessionOverview.getFinishPercent() < currentSession.getLevelFinishPercent(heroX))
		{
			return true;
		}
		return false;
	}
	
	public bool improvingBonusProgress()
	{
		// Bonus progress counts as improving only once the level has been finished before.
		if (levelSessionOverview.levelFinished
		    && levelSessionOverview.getBonusPercent() < currentSession.getBonusPercent())
		{
			return true;
		}
		return false;
	}
	
	void checkGameServiceAchievementChange()
	{
		// Without GameCore, or when not connected, the flag keeps its previous value.
		if (core==null || core.gameService.getConnectState()!=ConnectState.Connected)
		{
			return;
		}
		
		float achievementProgress = 0;
		if (core.lastPlayedLevelWasBonusLevel)
		{
			achievementProgress = core.gameService.getExtraLevelAchievementProgress(core.lastPlayedBonusLevel);
		}
		else
		{
			achievementProgress = core.gameService.getLevelAchievementProgress(core.lastPlayedLevel);
		}
		float bonusAchievementProgress = core.gameService.getLevelBonusAchievementProgress(core.lastPlayedLevel);
		
		// True only if both values rose since Start. For example, snapshots of 40 and 20 and fresh
		// values of 55 and 20 give false, because bonus did not rise.
		recentRecordChangeStateInSyncWithGameService =
			achievementProgress>gameServiceAchievementProgress
			&&
			bonusAchievementProgress>gameServiceAchievementBonusProgress;
	}
	
	public bool AchievedBonusLevel
	{
		get{ 
			return achievedBonusLevel;
		}
	}
	
	public bool isRecentRecordChangeStateInSyncWithGameService()
	{
		return recentRecordChangeStateInSyncWithGameService;
	}
	
	public void retryLevelAfterDeathOrFinish()
	{
		// Unlike retryLevelFromPause, this does not call onLevelSessionEnded; onLevelFinished and
		// onValnerelDied already did.
		if (core!=null) {
			if (core.lastPlayedLevelWasBonusLevel)
			{
				core.startBonusLevel(core.lastPlayedBonusLevel, false);
			}
			else
			{
				core.startLevel(core.lastPlayedWorld, core.lastPlayedLevel, false);
			}
		}
		else
		{
			Application.LoadLevel(Application.loadedLevelName);
		}
	}
	
	public void returnToMainMenuAfterDeathOrFinish()
	{
		// With no GameCore, this reloads the current scene instead of going to a menu.
		Application.LoadLevel(core==null ? Application.loadedLevelName : getMainSceneName());
	}
	
	public bool isPaused()
	{
		return paused;
	}
	
	public void pauseGame()
	{
		// These guards keep a repeated call from restarting the pause clock or counting the pause
		// twice.
		if (paused) {
			return;
		}
		paused = true;
		GlobalGameOptions.getGlobalGameOptions().levelCore.currentSession.numPauses++;
		pauseStarted = DateTime.UtcNow;
		// DateTime is not affected by Time.timeScale, so the pause is measured on the wall clock.
		Time.timeScale = 0;
		Debug.Log ("global Pause");
		UtilEngine.BroadcastAll("onGlobalPauseGame", "true");
	}
	public void resumeGameAfterPause()
	{
		if (!paused) {
			return;
		}
		paused = false;
		Time.timeScale = 1;
		TimeSpan pauseDiff = DateTime.UtcNow.Subtract(pauseStarted); // normal time
		// For example, a pause from 12:00:00 to 12:00:45 adds 45 s.
		currentSession.pauseDuration += pauseDiff;
		Debug.Log ("global Resume");
		UtilEngine.BroadcastAll("onGlobalResumeGame", "true");
	}
	
	public bool isLifeCheat()
	{
		bool cheatmode = false;
		// True only with a GameCore that has cheat mode on.
		if(getCore() !=null && getCore().isCheatMode)
		{
			cheatmode = true;
		}
		return cheatmode;
	}
	
	public void playNextLevel()
	{
		if (core!=null)
		{
			core.startNextLevel();
		}
		else
		{
			// With no GameCore there is no next level, so the current scene reloads.
			UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		}
	}
	
	public void retryLevelFromPause()
	{
		currentSession.endTime = DateTime.UtcNow;
		currentSession.endReason = "USER_RETRY";
		if (core!=null)
		{
			if (core.lastPlayedLevelWasBonusLevel)
			{
				// The session is marked USER_RETRY and handed to GameCore before the level
				// restarts.
				core.onLevelSessionEnded();
				core.startBonusLevel(core.lastPlayedBonusLevel, false);
			}
			else
			{
				core.onLevelSessionEnded();
				core.startLevel(core.lastPlayedWorld, core.lastPlayedLevel, false);
			}
		}
		else
		{
			UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		}
	}
	
	public void returnToMainMenuFromPause()
	{
		currentSession.endTime = DateTime.UtcNow;
		// The session is marked USER_ABORT and ended before the menu chosen by getMainSceneName
		// loads.
		currentSession.endReason = "USER_ABORT";
		if (core!=null)
		{
			core.onLevelSessionEnded();
			UnityEngine.SceneManagement.SceneManager.LoadScene(getMainSceneName());
		}
		else
		{
			UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		}
	}
	
	/// <summary>
	/// Gives an empty name when no GameCore exists; the callers then reload the current scene.
	/// </summary>
	private string getMainSceneName()
	{
		if (core==null)
		{
			return string.Empty;
		}
		if (core.demoMode)
		{
			return "DemoMenu";
		}
		return "Menu3D";
	}
}
