using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The app controller on the object named "GameCore" in the first scene, kept across scene loads,
/// one per run. At start it loads the save and counts the start in PlayerPrefs "STARTED". It
/// starts levels (scene "Stage_world_level"), bonus levels ("Bonus_1_n") and the next level, each
/// with a new session linked to the one before, and saves when a session ends. Before level 1 is
/// played for the very first time it plays the story intro, whose end starts level 1 again.
/// </summary>
public class GameCore : MonoBehaviour {
	
	/// <summary>
	/// The order matches SwitchMusic's sprites.
	/// </summary>
	public enum MusicState {
		On, Off, Bgm, Sfx
	}
	
	// major.minor.patch; sessions of another major version are left out of the statistics.
	public const string VERSION = "1.0.0";
	
	const string INTRO_SCENE = "Stage_1_intro";
	const string PREF_STARTED = "STARTED";
	const string PREF_MUSIC = "MUSIC_STATE";
	
	public bool isTester;
	public bool isCheatMode;
	public bool demoMode;
	
	[HideInInspector]
	public bool unlockedBonusInLastPlay;
	[HideInInspector]
	public SaveGame saveGame;
	public IValnerelGameService gameService;
	[HideInInspector]
	public LevelSession currentSession;
	
	[HideInInspector]
	public int lastPlayedWorld = 1;
	[HideInInspector]
	public int lastPlayedLevel;
	[HideInInspector]
	public int lastPlayedBonusLevel;
	[HideInInspector]
	public bool lastPlayedLevelWasBonusLevel;
	[HideInInspector]
	public string lastMenuState = string.Empty;
	[HideInInspector]
	public int lastLevelGroupIndex;
	
	bool introShown;
	bool startRequested;
	Scene startRequestedIn;
	
	void Awake () {
		foreach (GameCore other in FindObjectsOfType<GameCore>()) {
			if (other != this) {
				Destroy(gameObject);
				return;
			}
		}
		DontDestroyOnLoad(gameObject);
		
		// Nothing may save before this load, or the file would be replaced by the new sessions only.
		saveGame = SaveGame.getCurrent();
		saveGame.load();
		gameService = new SignInGameService();
		
		PlayerPrefs.SetInt(PREF_STARTED, PlayerPrefs.GetInt(PREF_STARTED, 0) + 1);
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Kept in PlayerPrefs, so the sound stays as chosen on the next start.
	/// </summary>
	public MusicState musicEnabled {
		get { return (MusicState)PlayerPrefs.GetInt(PREF_MUSIC, (int)MusicState.On); }
		set { PlayerPrefs.SetInt(PREF_MUSIC, (int)value); }
	}
	
	/// <summary>
	/// Nothing in the game limits play: there is no licence, store or trial here.
	/// </summary>
	public bool allowPlayingTheGame () {
		return true;
	}
	
	/// <summary>
	/// The level number itself when it is a level of the world (1 to 18), else -1.
	/// </summary>
	public int getLevelFromIndex (int levelIndex) {
		if (levelIndex >= 1 && levelIndex <= SaveGame.NUM_LEVELS_PER_WORLD) {
			return levelIndex;
		}
		return -1;
	}
	
	/// <summary>
	/// The running level's scene name, which is also its key in the save.
	/// </summary>
	public string getCurrentLevelName () {
		if (lastPlayedLevelWasBonusLevel) {
			return "Bonus_1_" + lastPlayedBonusLevel;
		}
		return "Stage_" + lastPlayedWorld + "_" + lastPlayedLevel;
	}
	
	/// <summary>
	/// fromMenu is false for a restart of the same level, which marks the session as continued.
	/// </summary>
	public void startLevel (int world, int level, bool fromMenu) {
		if (isStartRequested()) {
			return;
		}
		lastPlayedWorld = world;
		lastPlayedLevel = level;
		lastPlayedLevelWasBonusLevel = false;
		
		if (world == 1 && level == 1 && !introShown && saveGame.getLevelOverview(getCurrentLevelName(), level).numPlayed == 0) {
			introShown = true;
			requestScene(INTRO_SCENE);
			return;
		}
		openSession(fromMenu);
	}
	
	public void startBonusLevel (int bonusLevel, bool fromMenu = true) {
		if (isStartRequested()) {
			return;
		}
		lastPlayedBonusLevel = bonusLevel;
		lastPlayedLevelWasBonusLevel = true;
		openSession(fromMenu);
	}
	
	/// <summary>
	/// After the last level or a bonus level the menu opens on level select.
	/// </summary>
	public void startNextLevel () {
		if (!lastPlayedLevelWasBonusLevel && getLevelFromIndex(lastPlayedLevel + 1) >= 0) {
			startLevel(lastPlayedWorld, lastPlayedLevel + 1, true);
		} else {
			lastMenuState = "LEVEL_SELECT";
			SceneManager.LoadScene(demoMode ? "DemoMenu" : "Menu3D");
		}
	}
	
	/// <summary>
	/// Called once endReason and endTime are set. The session stays current, so the result
	/// screens still read it.
	/// </summary>
	public void onLevelSessionEnded () {
		saveGame.save();
	}
	
	void openSession (bool fromMenu) {
		LevelSession lastSession = currentSession;
		currentSession = saveGame.createSession(getCurrentLevelName());
		currentSession.activeMetaData.lastLevelSession = lastSession;
		currentSession.continued = !fromMenu;
		requestScene(getCurrentLevelName());
	}
	
	// The intro's end and its skip button can both start level 1 from the same scene: one start
	// per scene.
	bool isStartRequested () {
		return startRequested && startRequestedIn == SceneManager.GetActiveScene();
	}
	
	void requestScene (string sceneName) {
		startRequested = true;
		startRequestedIn = SceneManager.GetActiveScene();
		SceneManager.LoadScene(sceneName);
	}
}
