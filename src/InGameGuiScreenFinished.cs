/*
 * Runs the level-complete panel. It uses the same screenshot-then-slide-in flow as the death
 * panel, plus a timed tally that fills three stars and a bonus counter from the session's
 * collected bonuses. After the capture, Update moves through SlideIn to Visible; during SlideIn,
 * the time since entering that state drives the record labels, the bonus tally and the bonus-level
 * unlock. When a bonus level was unlocked, the play buttons are held back and shown later by
 * coroutines. setState records the entry time that these timings depend on, starts the intro
 * animation and raises the rate-us event.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class InGameGuiScreenFinished : MonoBehaviour
{
	public GameObject retryButton;
	public GameObject nextButton;
	public GameObject exitToMainMenuButton;
	public GameObject socialShareButton;
	public GameObject screenshotOverlay;
	public GameObject toggleSoundButton;
	public GameObject star1;
	public GameObject star2;
	public GameObject star3;
	public GameObject record;
	public GameObject bonusRecord;
	public Text bonusText;
	public GameObject bigButton;
	public ParticleSystem appearParticles;
	public ParticleSystem bonusParticles;
	public Animator animator;
	public GameObject buttonUnlockedBonus;
	public GameObject textUnlockedBonus;
	public GameObject bonusLevelSound;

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
		SlideInWaitForScreenshot,
		SlideInWaitAfterScreenshot,
		SlideIn,
		Visible,
		SlideOut,
		InShareScreen,
	}

	private InternState state;

	/// <summary>
	/// Holds the element-list time at which the current state was entered. All SlideIn timings are
	/// measured from it.
	/// </summary>
	private float stateTime;

	private GameScreenshotTool screenshotTool;
	private GlobalGameOptions options;

	private TutorialElementList elements;

	private ElementYSlider elementButtonRetry;
	private ElementYSlider elementButtonSound;
	private ElementYSlider elementButtonNext;
	private ElementXSlider elementButtonExit;
	private TutorialElement elementBigButton;
	private SocialShareButtonElement elementSocialButton;
	private TutorialElement elementRecordBonus;
	private TutorialElement elementRecordPercent;
	private UnlockBonusButton elementUnlockButton;
	private TutorialElement elementUnlockText;

	public void Start()
	{
		options = GlobalGameOptions.getGlobalGameOptions();
		const float slide_delay = 0.4f;
		elements = new TutorialElementList(gameObject);
		elementButtonNext = elements.add(new ElementYSlider (nextButton, slide_delay, 169, 0)).setSoftSliding(true);
		elementButtonRetry = elements.add(new ElementYSlider (retryButton, slide_delay, 169, 0)).setSoftSliding(true);
		elementButtonSound = elements.add(new ElementYSlider (toggleSoundButton, slide_delay, 169, 0)).setSoftSliding(true);
		elementButtonExit = elements.add(new ElementXSlider (exitToMainMenuButton, slide_delay, -169, 169)).setSoftSliding(true);
		elementSocialButton = elements.add(new SocialShareButtonElement (socialShareButton, slide_delay, 200, 0));
		elementSocialButton.setSoftSliding(true);
		elementRecordBonus = elements.add(new TutorialAwesomeElement (bonusRecord, 0.3f));
		// deactivateWhenHidden is set on both record labels.
		elementRecordBonus.deactivateWhenHidden = true;
		elementRecordPercent = elements.add(new TutorialAwesomeElement (record, 0.3f));
		elementRecordPercent.deactivateWhenHidden = true;
		elementRecordBonus.setVisibleNow (false, true);
		elementRecordPercent.setVisibleNow (false, true);
		elementUnlockButton = elements.add(new UnlockBonusButton (buttonUnlockedBonus, 0.6f, -167));
		elementUnlockButton.setVisibleNow (false, true);
		elementUnlockText = elements.add(new UnlockBonusText (textUnlockedBonus, 0.01f));
		elementUnlockText.setVisibleNow (false, true);

		if (MainCamera.IsExtraWide) {
			float left = MainCamera.UIMarginLeft;
			float right = MainCamera.UIMarginRight;
			float top = MainCamera.UIMarginTop;
			float bottom = MainCamera.UIMarginBottom;
			elementButtonRetry.Distance += bottom;
			elementButtonNext.Distance += bottom;
			elementButtonSound.Distance += bottom;
			elementButtonExit.Distance -= right;
			// The unlock button is moved up by the bottom margin directly, rather than through a
			// slide Distance.
			CSTransform.MoveY(elementUnlockButton.go, bottom);
			CSTransform.MoveY(elementButtonExit.go, -top);
			if (elementSocialButton != null)
			{
				elementSocialButton.Distance += bottom;
				CSTransform.MoveX(elementSocialButton.go, -right);
			}
		}
	}

	private float time
	{
		get
		{
			// show() can call setState before Start has built the list, so this returns 0 in that
			// case.
			return elements == null ? 0 : elements.time;
		}
	}

	private void setState(InternState s)
	{
		if (s == InternState.SlideIn)
		{
			// show() deactivated the animator object, so the finish animation and particles begin
			// only with the slide-in.
			animator.gameObject.SetActive(true);
			animator.SetTrigger("finishAnim");
			appearParticles.Play();
		}

		// The rate-us logic is notified only when the level core flags an awesome event.
		if (s == InternState.Visible && levelCore.AwesomeEvent)
			RateUsLogic.instance.OnAwesomeEvent();

		state = s;
		stateTime = time;
	}

	public void Update()
	{
		elements.update(1f);

		if (state == InternState.SlideInWaitAfterScreenshot)
		{
			// With a bonus level unlocked, the play buttons stay hidden here. Retry is never shown
			// on that path, because DeferrShowPlayButtons shows only exit, next and sound.
			if (!unlockedBonusLevel)
			{
				elementButtonRetry.setVisible(true);
				elementButtonExit.setVisible(true);
				elementButtonNext.setVisible(true);
				elementButtonSound.setVisible(true);
			}
			bool disableScreenshot = options.options.DisableScreenshot;
			if (!disableScreenshot)
				elementSocialButton.setVisible(true);
			setState(InternState.SlideIn);
			BroadcastMessage("OnShowUpdate");
		}
		else if (state == InternState.SlideIn)
		{
			// Progress stays at 0 until 1.5 time units after SlideIn began, then rises linearly to
			// 1 at 2.5. For example, at 2.0 units after entry, progress is 0.5.
			float progress = Mathf.Clamp01((time - 1.5f - stateTime) / 1f);
			setShowBonusProgress(progress);

			// The percent-record label appears after 1 unit, before the tally starts moving.
			if (time - stateTime > 1f && achievedPercentRecord)
				elementRecordPercent.setVisible(true);

			// The unlock button appears halfway through the tally.
			if (unlockedBonusLevel && progress >= 0.5f)
				elementUnlockButton.setVisible(true);

			// Reached once, because setState(Visible) at the end leaves SlideIn.
			if (progress >= 1)
			{
				if (achievedBonusRecord)
					elementRecordBonus.setVisible(true);
				if (achievedFullBonusRecord)
					bonusParticles.gameObject.SetActive(true);
				if (unlockedBonusLevel)
				{
					// The sound object is optional; when it is set, a fresh copy is instantiated.
					if (bonusLevelSound)
						Object.Instantiate(bonusLevelSound);
					elementUnlockButton.setVisible(true);
					// The unlock text follows after 0.4 s and the play buttons after 1.4 s.
					// WaitForSeconds uses scaled time, so both wait while the time scale is 0.
					StartCoroutine(DeferrShowPlayButtons());
					StartCoroutine(DeferrShowTextAnimation());
				}
				setState(InternState.Visible);
			}
		}
	}

	IEnumerator DeferrShowTextAnimation()
	{
		yield return new WaitForSeconds(0.4f);
		elementUnlockText.setVisible(true);
	}

	IEnumerator DeferrShowPlayButtons()
	{
		yield return new WaitForSeconds(1.4f);
		elementButtonExit.setVisible(true);
		elementButtonNext.setVisible(true);
		elementButtonSound.setVisible(true);
	}

	public void OnTutorialElementChange(TutorialElement elem)
	{
		// Only SlideOut is handled here; the move to Visible comes from Update's tally.
		if (state == InternState.SlideOut)
		{
			if (elementButtonExit.getVisibleState() == TutorialElementState.Hidden)
			{
				// If the level is not paused, this returns and leaves the state unchanged, so a
				// later element change retries.
				if (!levelCore.isPaused())
					return;
				levelCore.resumeGameAfterPause();
				setState(InternState.Hidden);
				cleanupScreenshot();
				context.OnScreenFinished(gameObject);
				gameObject.SetActive(false);
			}
		}
	}

	public void show()
	{
		gameObject.SetActive(true);
		// The animator object is hidden until setState(SlideIn) turns it back on.
		animator.gameObject.SetActive(false);
		setState(InternState.SlideInWaitForScreenshot);
		screenshotTool = GameScreenshotTool.createScreenshot(gameObject, false);
		screenshotTool.takeScreenshot();
		// wait for screenshot
		// slide in
	}

	private void cleanupScreenshot()
	{
		GameObject screenshotImage = UtilEngine.searchChild(socialShareButton, "RawImage");
		RawImage ri = screenshotImage.GetComponent<RawImage>();
		ri.texture = null;
		Destroy(screenshotTool.gameObject);
		screenshotTool = null;
	}

	public void OnScreenshotBeforeTaken()
	{
		screenshotOverlay.BroadcastMessage("OnShowUpdate", SendMessageOptions.DontRequireReceiver);
	}

	public void OnScreenshotAfterTaken()
	{
		if (state == InternState.SlideInWaitForScreenshot)
		{
			setState(InternState.SlideInWaitAfterScreenshot);
			GameObject screenshotImage = UtilEngine.searchChild(socialShareButton, "RawImage");
			RawImage ri = screenshotImage.GetComponent<RawImage>();
			ri.texture = this.screenshotTool.screenshotBuffer;
			// Unlike the death panel, the height comes from the screen's aspect ratio. For
			// example, a width of 300 on a 1920×1080 screen gives 168.75.
			ri.rectTransform.sizeDelta = new Vector2(ri.rectTransform.sizeDelta.x, ri.rectTransform.sizeDelta.x * ((float)Screen.height / Screen.width));
		}
	}

	public void onButtonExitToBonusLevel()
	{
		// The flag is set on the core, when the core tests true, before returning to the main
		// menu.
		if (levelCore.getCore())
		{
			levelCore.getCore().unlockedBonusInLastPlay = true;
		}

		GlobalGameOptions.getGlobalGameOptions().levelCore.returnToMainMenuAfterDeathOrFinish();
	}

	public void onButtonExitClick()
	{
		GlobalGameOptions.getGlobalGameOptions().levelCore.returnToMainMenuAfterDeathOrFinish();
	}

	public void onButtonRetryClick()
	{
		GlobalGameOptions.getGlobalGameOptions().levelCore.retryLevelAfterDeathOrFinish();
	}

	public void onButtonNextClick()
	{
		GlobalGameOptions.getGlobalGameOptions().levelCore.playNextLevel();
	}

	public void onButtonShareClick()
	{
		if (state == InternState.Visible)
		{
			// The overlay's record labels are matched to this result before the share screen takes
			// the screenshot.
			UtilEngine.searchChildSetActive(screenshotOverlay, "RecordPercent", achievedPercentRecord);
			UtilEngine.searchChildSetActive(screenshotOverlay, "RecordBonus", achievedBonusRecord);
			context.screenshotScreen.show(gameObject, this.screenshotTool.screenshotBuffer, "share_finish", InGameGuiScreenScreenshot.ShareContext.Finished, gameObject, screenshotOverlay);
			elementButtonRetry.setVisibleNow(false, false);
			elementButtonExit.setVisibleNow(false, false);
			elementButtonNext.setVisibleNow(false, false);
			elementSocialButton.setVisibleNow(false, false);
			elementButtonSound.setVisibleNow(false, false);
			elementUnlockButton.setVisibleNow(false, false);

			setState(InternState.InShareScreen);
		}
	}

	private LevelCore _levelCore;

	/// <summary>
	/// Caches the level core and fetches it again whenever the cached reference tests false.
	/// </summary>
	private LevelCore levelCore
	{
		get
		{
			if (!_levelCore)
				_levelCore = GlobalGameOptions.getGlobalGameOptions().levelCore;
			return _levelCore;
		}
	}

	private bool achievedFullBonusRecord
	{
		get
		{
			int collectedBonus = levelCore.currentSession.collectedBonus;
			int bonusCount = levelCore.currentSession.bonusCount;
			// This is also true for 0 of 0, so a level with no bonuses counts as a full bonus
			// record.
			return collectedBonus == bonusCount;
		}
	}

	private bool achievedBonusRecord
	{
		get
		{
			LevelCore.GameRecordChangeState state = levelCore.getRecentRecordChangeState();
			// True for an improved bonus progress or for finishing everything.
			return state == LevelCore.GameRecordChangeState.ImprovedBonusProgress
				|| state == LevelCore.GameRecordChangeState.FinishedAll;
		}
	}

	private bool achievedPercentRecord
	{
		get
		{
			LevelCore.GameRecordChangeState state = levelCore.getRecentRecordChangeState();
			// True for a first finish, an improved level progress, or finishing everything.
			return state == LevelCore.GameRecordChangeState.FinishedFirstTime
				|| state == LevelCore.GameRecordChangeState.ImprovedLevelProgress
				|| state == LevelCore.GameRecordChangeState.FinishedAll;
		}
	}

	private bool unlockedBonusLevel
	{
		get
		{
			return levelCore.AchievedBonusLevel;
		}
	}

	public void OnShareScreenClosed()
	{
		if (state == InternState.InShareScreen)
		{
			// The state is set directly, bypassing setState, so stateTime is kept and the rate-us
			// event is not raised again.
			state = InternState.Visible;
			// When a bonus level was unlocked, the unlock button returns in place of retry,
			// matching the slide-in.
			if (!unlockedBonusLevel)
			{
				elementButtonRetry.setVisible(true);
			}
			else
			{
				elementUnlockButton.setVisible(true);
			}
			elementButtonExit.setVisible(true);
			elementButtonNext.setVisible(true);
			elementSocialButton.setVisible(true);
			elementButtonSound.setVisible(true);
		}
	}

	private void setShowBonusProgress(float v)
	{
		int collectedBonus = levelCore.currentSession.collectedBonus;
		int bonusCount = levelCore.currentSession.bonusCount;
		// This is a double division, so a bonusCount of 0 does not throw; the equality test below
		// turns 0 of 0 into full cover.
		double fraction = (double)collectedBonus / bonusCount;
		double cellSize = 1.0 / 6.0;
		double cover = 0;
		if (collectedBonus == bonusCount)
		{
			cover = 1;
		}
		else
		{
			// The fraction is rounded down to a multiple of 1/6, reaching at most 5/6 unless every
			// bonus was collected. For example, 7 of 10 = 0.7 gives 4/6, and 3 of 10 gives 1/6.
			for (int i = 0; i < 6; i++)
			{
				if (fraction >= (i * cellSize))
				{
					cover = i * cellSize;
				}
				else
					break;
			}
		}

        // Scaling by v lets the stars fill as the tally runs. The counter uses the ceiling, so 7
        // collected at v = 0.5 shows ceil(3.5) = 4, as in "4/10".
        cover *= v;
        setBonusStars(cover);
		int actuallyCollected = Mathf.CeilToInt((collectedBonus * v));
		bonusText.text = actuallyCollected + "/" + bonusCount;
	}

	/// <summary>
	/// Each star covers two sixths of the range. For example, 1/6 gives star one a fill of 0.5, and
	/// 4/6 fills stars one and two completely.
	/// </summary>
	private void setBonusStars(double progress)
	{
		if (progress < 0)
			progress = 0;
		if (progress > 1)
			progress = 1;
		double oneStarWidth = 1.0 / 6.0;

		double p1 = 0;
		double p2 = 0;
		double p3 = 0;
		if (progress <= oneStarWidth * 2)
		{
			p1 = progress / (oneStarWidth * 2);
		}
		else if (progress <= oneStarWidth * 4)
		{
			p1 = 1;
			p2 = (progress - oneStarWidth * 2) / (oneStarWidth * 2);
		}
		else if (progress <= oneStarWidth * 6)
		{
			p1 = 1;
			p2 = 1;
			p3 = (progress - oneStarWidth * 4) / (oneStarWidth * 2);
		}

		updateStarProgress(star1, (float)p1);
		updateStarProgress(star2, (float)p2);
		updateStarProgress(star3, (float)p3);
	}

	private void updateStarProgress(GameObject star, float progress)
	{
		Image starBack = star.GetComponent<Image>();
		// The front image is the star's first child and is drawn over the back image.
		Image starFront = star.transform.GetChild(0).GetComponent<Image>();
		// The back fill is the complement plus 0.01 of overlap, so no gap shows. For example, a
		// progress of 0.5 gives a back fill of 0.51 and a front fill of 0.5.
		starBack.fillAmount = 1.0f - (progress - 0.01f);
		starFront.fillAmount = progress;
	}
}
