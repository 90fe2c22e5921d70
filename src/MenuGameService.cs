/*
 * Drives the game service panel. show() keeps the core and world, writes the world's death count
 * as the catch count, picks the platform's service label, connects when enabled, and draws the
 * connection label. Update polls the service state each frame and redraws the label only when it
 * has changed. The enabled setting is stored in PlayerPrefs as an inverted disabled flag, and its
 * setter connects or disconnects. The open handlers request a connection instead of opening a view
 * while not connected.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuGameService : MonoBehaviour
{
	private GameCore core;
	private WorldOverview worldInfo;

	public Text catchCountValue ;
	public Text achievementValue;
	public Text useLabel;
	public Text connectState;
	public Toggle connectCheckbox;

	/// <summary>
	/// State the label last showed; Update compares against it so it redraws only on a change.
	/// </summary>
	ConnectState lastConnectState;

	/// <summary>
	/// True until Start finishes; while it is true the BoolSendGameplayData setter ignores writes.
	/// </summary>
	private bool isStarting = true;

	// Use this for initialization
	void Start ()
	{
		// With no stored flag the default false reads as enabled, so the checkbox starts on.
		connectCheckbox.isOn = !PlayerPrefsConstants.getBool("GAMESERVICE_DISABLED", false);
		isStarting = false;
	}

	// Update is called once per frame
	void Update ()
	{
		// Before show() there is no core to poll.
		if (core == null) return;

		if (lastConnectState != core.gameService.getConnectState()) {
			updateConnectLabel();
		}
	}

	public void show(GameCore core, WorldOverview worldInfo) {
		this.core = core;
		this.worldInfo = worldInfo;

		//catchCount and  achievementcount
		catchCountValue.text = string.Empty + worldInfo.numDeaths;
		achievementValue.text = string.Empty;
		// On Android the Google Play label is chosen and every other platform gets the Game Center
		// label, which is then inserted into the gs_use_at_all format.
		useLabel.text = ValnerelI18N.instance.getTranslatedFormat(ValnerelI18N.Keys.gs_use_at_all, ValnerelI18N.instance.getTranslated(Application.platform == RuntimePlatform.Android ? ValnerelI18N.Keys.gs_use_googleplayapi : ValnerelI18N.Keys.gs_use_gamecenter));

		// Connects only if the stored setting is on; manualConnect itself starts only from Failed
		// or None.
		if (BoolGameServiceEnabled) {
			manualConnect();
		}

		updateConnectLabel();
		// Lets child components refresh through OnShowUpdate; DontRequireReceiver avoids an error
		// when no child handles it.
		BroadcastMessage("OnShowUpdate", SendMessageOptions.DontRequireReceiver);
	}

	void updateConnectLabel() {
		string result = string.Empty;

		// Each of the four states maps to its own key; any other value leaves the label empty.
		switch (core.gameService.getConnectState()) {
		case ConnectState.Connected:
			result = ValnerelI18N.instance.getTranslated("gs_connect_ok");
			break;
		case ConnectState.ConnectingInProgress:
			result = ValnerelI18N.instance.getTranslated("gs_connect_pending");
			break;
		case ConnectState.Failed:
			result = ValnerelI18N.instance.getTranslated("gs_connect_failed");
			break;
		case ConnectState.None:
			result = ValnerelI18N.instance.getTranslated("gs_connect_none");
			break;
		}
		
		connectState.text = result;
		// Stored so Update redraws only after the next state change.
		lastConnectState = core.gameService.getConnectState();
	}

	void manualConnect() {
		if (core == null) return;

		// Starting only from Failed or None avoids a second connect while one is pending or
		// already up.
		if (core.gameService.getConnectState() == ConnectState.Failed || core.gameService.getConnectState() == ConnectState.None) {
			core.gameService.connect();
		}
	}
	
	void manualDisconnect() {
		if (core == null) return;

		if (core.gameService.getConnectState() == ConnectState.Connected) {
			core.gameService.disconnect();
		}
	}

	#region gui events

	public void OnGameServiceOpenAchievements() {
		if (core == null) return;

		// Not connected: switching the toggle on goes through the enabled setter and starts a
		// connect instead of opening the UI. A toggle already on raises no change, so the connect
		// is asked for here as well.
		if (core.gameService.getConnectState() != ConnectState.Connected) {
			connectCheckbox.isOn = true;
			manualConnect();
			return;
		}

		core.gameService.showAchievementUi();
	}

	public void OnGameServiceOpenHighscore() {
		if (core == null) return;
		
		// Same connect-instead-of-open rule as the achievements handler.
		if(core.gameService.getConnectState() != ConnectState.Connected) {
			connectCheckbox.isOn = true;
			manualConnect();
			return;
		}
		
		core.gameService.showScoreUi();
	}
	
	public void OnGameServiceOpenCatchcount() {
		if (core == null) return;
		
		if(core.gameService.getConnectState() != ConnectState.Connected) {
			connectCheckbox.isOn = true;
			manualConnect();
			return;
		}
		
		core.gameService.showCatchcountUi();
	}

	#endregion

	/// <summary>
	/// The key records disabled, so an absent key reads as enabled.
	/// </summary>
	public bool BoolGameServiceEnabled {
		get {
			return !PlayerPrefsConstants.getBool("GAMESERVICE_DISABLED", false);
		}

		set {
			// The preference is written before connecting, so the getter and Start already see the
			// new value.
			PlayerPrefsConstants.setBool("GAMESERVICE_DISABLED", !value);
			if(value) {
				manualConnect();
			} else {
				manualDisconnect();
			}
		}
	}
	
	public bool BoolSendGameplayData {
		get {
			return PlayMatrix.EnabledByUser;
		}

		set {
			if(isStarting) return; //only allow changes after the object is initialized.
			PlayMatrix.EnabledByUser = value;
		}
	}
}
