/*
 * Runs a hold-to-confirm deletion of every savegame. show() labels and reveals the menu's delete
 * panel. Pressing Yes starts a timer that FixedUpdate advances and draws as the button's fill.
 * Holding for more than holdSeconds calls the menu's savegame removal once. Releasing early stops
 * the timer and restores the full button.
 */
using UnityEngine;
using UnityEngine.UI;

/**
 * Dialog to delete all gamesaves.
 */
public class MenuDeleteDialog : MonoBehaviour {
	
	private MenuControl menu;
	/// <summary>
	/// Seconds Yes has been held in the current press; reset on every press and whenever show()
	/// opens the panel.
	/// </summary>
	private float downSeconds = 0;
	private	bool holdYesToDelete = false;
	private Button buttonYes;
	/// <summary>
	/// Once set, FixedUpdate returns at once, so the timer cannot run the deletion a second time.
	/// </summary>
	private bool done = false;
	private const float holdSeconds = 5;

	private void Start() {
	}

	private void FixedUpdate() {
		if(done) return;

		if(holdYesToDelete) {
			downSeconds += TimeEx.FixedGameDeltaTime;
			
			//show progress
			float fillAmount = Mathf.Clamp01(downSeconds / holdSeconds);
			// Example: after 2.5 s of holding, 2.5 / 5 gives a fill of 0.5; the clamp keeps the
			// fill at 1 past the limit.
			buttonYes.GetComponent<Image>().fillAmount = fillAmount;

			//trigger?
			if(downSeconds > holdSeconds) {
				// The test is strictly greater, so a tick landing exactly on 5.0 s does not
				// trigger; the next one does.
				executeDelete();
			}
		}
	}

	public void executeDelete() {
		done = true;
		menu.killSavegames();
		Debug.Log("KILL SAVEGAMES!!!");
	}

	private TutorialElement elementPanelDeleteAll {
		get { return menu.elementPanelDeleteAll; }
	}

	public void show(MenuControl menu) {
		this.menu = menu;
		
		// Labels are set and the counter reset only when the panel is hidden, so showing an open
		// panel leaves a running press alone. The question text gets a line break and the
		// whole-second limit (5) as format arguments.
		if(elementPanelDeleteAll.getVisibleState() == TutorialElementState.Hidden) {
			GameObject yes = UtilEngine.findChild(elementPanelDeleteAll.go, "Yes");
			yes.GetComponentInChildren<Text>().text = ValnerelI18N.instance.getTranslated(ValnerelI18N.Keys.menu_deletesavegame_yes);
			buttonYes = yes.GetComponent<Button>();

			GameObject no = UtilEngine.findChild(elementPanelDeleteAll.go, "No");
			no.GetComponentInChildren<Text>().text = ValnerelI18N.instance.getTranslated(ValnerelI18N.Keys.menu_deletesavegame_no);

			GameObject text = UtilEngine.findChild(elementPanelDeleteAll.go, "Text");
			text.GetComponent<Text>().text = ValnerelI18N.instance.getTranslatedFormat(ValnerelI18N.Keys.menu_deletesavegame_question, "\n", (int)holdSeconds);
			
			elementPanelDeleteAll.setVisible(true);
			
			downSeconds = 0;
		}
	}

	public void OnPointerDownOnYesDown() {
		downSeconds = 0;
		holdYesToDelete = true;
	}

	public void OnPointerDownOnYesUp() {
		holdYesToDelete = false;
		buttonYes.GetComponent<Image>().fillAmount = 1;
	}

	public void OnDeleteAllNoClicked() {
		elementPanelDeleteAll.setVisible(false);
	}

	public void OnDeleteAllYesClicked() {
		// The click path deletes at once, without the hold timer.
		executeDelete();
	}
}
