/*
 * Runs the game-over panel shown after the player dies. show() activates the panel and starts a
 * screenshot; OnScreenshotAfterTaken puts the capture into the share button's RawImage; the next
 * Update then slides in the buttons, background and labels. Start registers every animated part in
 * one element list, and Update ticks that list each frame. OnTutorialElementChange advances the
 * state by watching only the exit button. Sharing passes the same screenshot buffer to the shared
 * screenshot screen and hides the buttons until OnShareScreenClosed brings them back.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameGuiScreenDied : MonoBehaviour
{
	public GameObject retryButton;
	public GameObject toggleSoundButton;
	public GameObject exitToMainMenuButton;
	public GameObject socialShareButton;
	public GameObject screenshotOverlay;
	public GameObject panelBackground;
	public GameObject groupStageLabel;
	public GameObject labelProgress;
	public GameObject labelProgressRecord;
	public GameObject labelBonus;
	/// <summary>
	/// Set from code rather than the inspector. It is used to open the shared screenshot screen and
	/// to report that this screen has finished, so it must be assigned before show() or sharing is
	/// used.
	/// </summary>
	[HideInInspector]
	public InGameGui context;

	/// <summary>
	/// show cut screenshot
	/// slide in buttons
	/// press retry or exit
	/// slide out buttons
	/// release gameinstance
	/// </summary>
	private enum InternState
	{
		Hidden,
		/// <summary>
		/// Entered in show(). Update does nothing in this state, and the reveal waits until
		/// OnScreenshotAfterTaken moves the state on.
		/// </summary>
		SlideInWaitForScreenshot,
		/// <summary>
		/// Lasts for a single frame: the next Update starts the slide-in, so the buttons only
		/// appear after the capture has been stored.
		/// </summary>
		SlideInWaitAfterScreenshot,
		SlideIn,
		Visible,
		SlideOut,
		InShareScreen,
	}

	/// <summary>
	/// Starts as Hidden, the enum's default value, until show() is called.
	/// </summary>
	private InternState internState;
	private float stateTime;

	/// <summary>
	/// Created in show() and destroyed in cleanupScreenshot. Its buffer is shown in the RawImage
	/// and passed to the share screen, so it must live while the panel is open.
	/// </summary>
	private GameScreenshotTool screenshotTool;
	private GlobalGameOptions options;

	private TutorialElementList elements;

	private ElementYSlider elementButtonRetry;
	private ElementYSlider elementButtonSound;
	private ElementXSlider elementButtonExit;
	private SocialShareButtonElement elementSocialButton;
	private TutorialElement elementBackground;
	private TutorialElement elementGroupStageLabel;
	private TutorialElement elementProgress;
	private TutorialElement elementProgressRecord;
	private TutorialElement elementBonus;

	public void Start()
	{
		options = GlobalGameOptions.getGlobalGameOptions();
		const float slide_delay = 0.4f;
		elements = new TutorialElementList(gameObject);
		// Adding each element to the list lets a single update call animate all of them. The typed
		// return values are kept so Distance can be widened below on extra-wide screens.
		elementButtonRetry = elements.add(new ElementYSlider (retryButton, slide_delay, 169, 0)).setSoftSliding(true);
		elementButtonExit = elements.add(new ElementXSlider (exitToMainMenuButton, slide_delay, -169, 169)).setSoftSliding(true);
		elementButtonSound = elements.add(new ElementYSlider (toggleSoundButton, slide_delay, 169, 0)).setSoftSliding(true);
		elementSocialButton = elements.add(new SocialShareButtonElement (socialShareButton, slide_delay, 200, 0));
		elementSocialButton.setSoftSliding(true);
		// The background fades between two colours read from the panel's image.
		elementBackground = elements.add(new TutorialFadeFromToElement(panelBackground, 0.3f, 
				UtilEngine.findUIImageColor(panelBackground, 0), 
				UtilEngine.findUIImageColor(panelBackground)));
		elementGroupStageLabel = elements.add(new TutorialAwesomeElement (groupStageLabel, 0.3f));
		elementProgress = elements.add(new TutorialAwesomeElement (labelProgress, 0.3f));
		elementProgressRecord = elements.add(new TutorialAwesomeElement (labelProgressRecord, 0.3f));
		elementBonus = elements.add(new TutorialAwesomeElement (labelBonus, 0.3f));
		// The labels are hidden at once, so they only appear through the slide-in in Update.
		elementGroupStageLabel.setVisibleNow (false, true);
		elementProgress.setVisibleNow (false, true);
		elementProgressRecord.setVisibleNow (false, true);
		elementBonus.setVisibleNow (false, true);

		// On extra-wide screens, the slide distances are widened by the bottom margin and the exit
		// button's by the right margin. The exit and social buttons are also moved inward by the
		// top and right margins.
		if (MainCamera.IsExtraWide) {
			float left = MainCamera.UIMarginLeft;
			float right = MainCamera.UIMarginRight;
			float top = MainCamera.UIMarginTop;
			float bottom = MainCamera.UIMarginBottom;
			elementButtonRetry.Distance += bottom;
			elementButtonSound.Distance += bottom;
			elementButtonExit.Distance -= right;
			CSTransform.MoveY(elementButtonExit.go, -top);
			if (elementSocialButton != null)
			{
				elementSocialButton.Distance += bottom;
				CSTransform.MoveX(elementSocialButton.go, -right);
			}
		}
	}

	public void Update()
	{
		// Ticked every frame in every state, including Hidden, so elements still finish their
		// slides after the state moves on.
		elements.update(1f);

		// The state changes inside this block, so it runs on exactly one frame after each capture.
		if (internState == InternState.SlideInWaitAfterScreenshot)
		{
			internState = InternState.SlideIn;
			elementButtonRetry.setVisible(true);
			elementButtonExit.setVisible(true);
			elementBackground.setVisible(true);
			elementButtonSound.setVisible(true);
			// The social button appears only when screenshots are enabled in the global options.
			bool disableScreenshot = options.options.DisableScreenshot;
			if (!disableScreenshot)
				elementSocialButton.setVisible(true);
			elementGroupStageLabel.setVisible(true);
			elementProgress.setVisible(true);
			// The record label is shown only when the latest record change is an improved level
			// progress.
			if (recordAchieved)
				elementProgressRecord.setVisible(true);
			elementBonus.setVisible(true);
			internState = InternState.SlideIn;
			// Plain BroadcastMessage requires a receiver, so at least one child must handle
			// OnShowUpdate.
			BroadcastMessage("OnShowUpdate");
		}
	}

	/// <summary>
	/// Only the exit button's state is checked, so it serves as the marker for the whole button
	/// group. When it reaches Visible the slide-in ends; when it reaches Hidden during SlideOut the
	/// panel closes.
	/// </summary>
	public void OnTutorialElementChange(TutorialElement elem)
	{
		if (internState == InternState.SlideIn)
		{
			if (elementButtonExit.getVisibleState() == TutorialElementState.Visible)
			{
				internState = InternState.Visible;
			}
		}
		else if (internState == InternState.SlideOut)
		{
			if (elementButtonExit.getVisibleState() == TutorialElementState.Hidden)
			{
				// If the level is not paused, this returns and leaves the state at SlideOut, so a
				// later element change checks again.
				if (!GlobalGameOptions.getGlobalGameOptions().levelCore.isPaused())
					return;
				GlobalGameOptions.getGlobalGameOptions().levelCore.resumeGameAfterPause();
				internState = InternState.Hidden;
				// The screenshot is released before the context is told and before the panel
				// deactivates itself.
				cleanupScreenshot();
				context.OnScreenFinished(gameObject);
				gameObject.SetActive(false);
			}
		}
	}

	public void show()
	{
		gameObject.SetActive(true);
		internState = InternState.SlideInWaitForScreenshot;
		// Update does not reveal anything until OnScreenshotAfterTaken moves the state out of
		// SlideInWaitForScreenshot.
		screenshotTool = GameScreenshotTool.createScreenshot(gameObject, false);
		screenshotTool.takeScreenshot();
		// wait for screenshot
		// slide in
	}

	private void cleanupScreenshot()
	{
		// The RawImage is cleared before the tool is destroyed, so it no longer points at the
		// tool's buffer.
		GameObject screenshotImage = UtilEngine.searchChild(socialShareButton, "RawImage");
		RawImage ri = screenshotImage.GetComponent<RawImage>();
		ri.texture = null;
		Destroy(screenshotTool.gameObject);
		screenshotTool = null;
	}

	public void OnScreenshotBeforeTaken()
	{
		// DontRequireReceiver avoids an error when nothing under the overlay handles the message.
		screenshotOverlay.BroadcastMessage("OnShowUpdate", SendMessageOptions.DontRequireReceiver);
	}

	public void OnScreenshotAfterTaken()
	{
		// A capture that arrives in any other state is ignored.
		if (internState == InternState.SlideInWaitForScreenshot)
		{
			internState = InternState.SlideInWaitAfterScreenshot;
			GameObject screenshotImage = UtilEngine.searchChild(socialShareButton, "RawImage");
			RawImage ri = screenshotImage.GetComponent<RawImage>();
			ri.texture = this.screenshotTool.screenshotBuffer;
			// The height is set to the width times the texture's aspect ratio. For example, a
			// width of 300 with a 1920×1080 capture gives 300 × 1080 / 1920 = 168.75.
			ri.rectTransform.sizeDelta = new Vector2(ri.rectTransform.sizeDelta.x, ri.rectTransform.sizeDelta.x * ((float)ri.texture.height / ri.texture.width));
		}
	}

	public void onButtonExitClick()
	{
		GlobalGameOptions.getGlobalGameOptions().levelCore.returnToMainMenuAfterDeathOrFinish();
	}

	public void onButtonRetryClick()
	{
		GlobalGameOptions.getGlobalGameOptions().levelCore.retryLevelAfterDeathOrFinish();
	}

	public void onButtonShareClick()
	{
		// Clicks during the slide-in are ignored, because the state is Visible only after the exit
		// button has arrived.
		if (internState == InternState.Visible)
		{
			// The overlay's record label mirrors recordAchieved, so the shared image matches this
			// panel.
			UtilEngine.searchChildSetActive(screenshotOverlay, "RecordPercent", recordAchieved);
			context.screenshotScreen.show(gameObject, this.screenshotTool.screenshotBuffer, "share_died", InGameGuiScreenScreenshot.ShareContext.Died, gameObject, screenshotOverlay);
			// setVisibleNow(false, false) hides the buttons at once, without sliding.
			elementButtonRetry.setVisibleNow(false, false);
			elementButtonExit.setVisibleNow(false, false);
			elementSocialButton.setVisibleNow(false, false);
			elementButtonSound.setVisibleNow(false, false);
			internState = InternState.InShareScreen;
		}
	}

	private bool recordAchieved
	{
		get
		{
			// This is read from the level core on each access rather than cached.
			return GlobalGameOptions.getGlobalGameOptions().levelCore.getRecentRecordChangeState() == LevelCore.GameRecordChangeState.ImprovedLevelProgress;
		}
	}

	public void OnShareScreenClosed()
	{
		if (internState == InternState.InShareScreen)
		{
			// Returns straight to Visible, so there is no slide-in pass and no OnShowUpdate
			// broadcast.
			internState = InternState.Visible;
			elementButtonRetry.setVisible(true);
			elementButtonExit.setVisible(true);
			elementButtonSound.setVisible(true);
			elementGroupStageLabel.setVisible(true);
			elementProgress.setVisible(true);
			if (recordAchieved)
				elementProgressRecord.setVisible(true);
			elementSocialButton.setVisible(true);
			elementBonus.setVisible(true);
		}
	}

}
