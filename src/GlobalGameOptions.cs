using UnityEngine;

/// <summary>
/// The per-level options hub, on the level's LevelCore object. Other scripts reach it through
/// getGlobalGameOptions(), from their Awake on; in a scene without one (the menu) that gives null.
/// The option set in use is the folder's selected one, so the debug switcher's choice holds after
/// the level reloads.
/// </summary>
public class GlobalGameOptions : MonoBehaviour {
	
	static GlobalGameOptions current;
	
	public GameObject MainCharacter;
	public GameObject Fairy;
	
	public GameOptionFolder gameOptionFolder;
	public SelectedMusicCollection selectedMusic;
	
	public int valnerelHitpoints = 2;
	public float valnerelHitProtectionTime = 1;
	
	public bool PerformanceDisableSpine;
	public bool PerformanceOptionDisableColorShade;
	public bool PerformanceOptionDisableFog;
	
	// Paths allowed per thousand units of the level's length, when the option set limits them; a
	// level can override it (OverwriteGameOptions).
	public OverwritableFloat overwriteLimitPathsPerDeciPixel = new OverwritableFloat(2);
	
	private LevelCore _levelCore;
	
	public static GlobalGameOptions getGlobalGameOptions () {
		if (current == null) {
			current = FindObjectOfType<GlobalGameOptions>();
		}
		return current;
	}
	
	void Awake () {
		current = this;
		
		// The debug boot menu keeps its switches across scene loads.
		DebugMenuData debugMenu = FindObjectOfType<DebugMenuData>();
		if (debugMenu) {
			PerformanceDisableSpine |= debugMenu.DisableSpine;
			PerformanceOptionDisableColorShade |= debugMenu.DisableColorShades;
			PerformanceOptionDisableFog |= debugMenu.DisableFog;
		}
	}
	
	public GameOptionSet options {
		get { return gameOptionFolder.availableOptionSets[gameOptionFolder.selectedGameOptionIndex]; }
	}
	
	public float optionsLimitPathsPerDeciPixel {
		get { return overwriteLimitPathsPerDeciPixel.value; }
	}
	
	public LevelCore levelCore {
		get {
			if (_levelCore == null) {
				_levelCore = GetComponent<LevelCore>();
			}
			return _levelCore;
		}
		set { _levelCore = value; }
	}
}
