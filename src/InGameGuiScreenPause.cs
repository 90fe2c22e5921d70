/*
 * Drives the in-game pause overlay as a per-frame state machine timed with unscaled time, so it
 * keeps running while gameplay is paused. show captures a screenshot, slides the buttons and
 * labels in, and waits in Visible; resume slides everything out and runs a 3-2-1 countdown, after
 * which the level is resumed and the overlay deactivates itself. showToCount jumps straight to the
 * countdown, and showToPaused snaps the panel visible without taking a screenshot. setState runs
 * each state's entry actions, and Update polls element animations and timers to move on; the share
 * button hands the screenshot to the share screen, whose close message returns here.
 */
using UnityEngine;
using UnityEngine.UI;
public class InGameGuiScreenPause : MonoBehaviour
{
	/// <summary>
	/// Count3 to Count1 each last 0.75 s and Count0 lasts 0.3 s before Hidden; WaitForCountdown
	/// waits 1.75 s before Count3, and WaitForVisible waits 0.35 s before Visible.
	/// </summary>
	enum InternState
	{
		Hidden,
		SlideInWaitForScreenshot,
		SlideInWaitAfterScreenshot,
		SlideIn,
		WaitForVisible,
		Visible,
		SlideOut,
		Count0,
		Count1,
		Count2,
		Count3,
		WaitForCountdown,
		InShareScreen
	}

	public GameObject resumeButton;
	public GameObject retryButton;
	public GameObject toggleSoundButton;
	public GameObject exitToMainMenuButton;
	public GameObject socialShareButton;
	public GameObject screenshotOverlay;
	public GameObject panelBackground;
	public GameObject labelPause;
	public GameObject labelStage;
	public GameObject labelCount;

	[HideInInspector]
	public InGameGui context;

	/// <summary>
	/// state and stateTime are written only by setState; stateTime holds the value of time when the
	/// state was entered, so time - stateTime is the time spent in the state.
	/// </summary>
	InternState state;
	/// <summary>
	/// Only show creates this; it stays null after showToCount or showToPaused, which is why
	/// onButtonShareClick checks it and cleanupScreenshot accepts null.
	/// </summary>
	GameScreenshotTool screenshotTool;

	GlobalGameOptions options;

	float stateTime;
	/// <summary>
	/// Accumulated from Time.unscaledDeltaTime at the end of each Update, so the timers are
	/// independent of Time.timeScale.
	/// </summary>
	float time;

	TutorialElementList elements;
	ElementYSlider    elementButtonResume;
	ElementYSlider    elementButtonRetry;
	ElementYSlider    elementButtonSound;
	ElementXSlider    elementButtonExit;
	SocialShareButtonElement  elementSocialButton;
	MainCameraBlurElement     elementCameraBlur;
	TutorialElement elementPauseLabel;
	TutorialAwesomeWobbleElement elementCountLabel;
	TutorialElement elementBackground;
	TutorialElement elementStageLabel;
	
	public void Awake()
	{
		var slideTime = 0.4f;

		options = GlobalGameOptions.getGlobalGameOptions ();
		
		elements = new TutorialElementList (gameObject);
		elementButtonResume      = elements.add(new ElementYSlider   (resumeButton,         slideTime, 169, 0)).setSoftSliding(true);
		elementButtonRetry       = elements.add(new ElementYSlider   (retryButton,          slideTime, 169, 0)).setSoftSliding(true);
		elementButtonSound       = elements.add(new ElementYSlider   (toggleSoundButton,    slideTime, 169, 0)).setSoftSliding(true);
		elementButtonExit        = elements.add(new ElementXSlider   (exitToMainMenuButton, slideTime, -169, 169)).setSoftSliding(true);

		elementCameraBlur        = elements.add(new MainCameraBlurElement(Camera.main.gameObject, 0.5f));

		// The social share element exists only when screenshots are enabled; every later use of
		// elementSocialButton is guarded by a null check or by the same option flag.
		if (!options.options.DisableScreenshot)
		{
			elementSocialButton      = elements.add(new SocialShareButtonElement (socialShareButton  ,    slideTime, 200,   0));
			elementSocialButton.setSoftSliding(true);
		}

		var imgColor = UtilEngine.findUIImageColor(panelBackground);
		elementBackground = elements.add(new TutorialFadeInElement(panelBackground, 

		                                                           0.3f, 1.0f, imgColor.a));

		elementPauseLabel = elements.add(new TutorialAwesomeElement(labelPause, 0.3f));

		elementStageLabel = elements.add(new TutorialAwesomeElement(labelStage, 0.3f));

		elementCountLabel = elements.add(new TutorialAwesomeWobbleElement(labelCount, 0.3f));


		// The three labels start hidden at once; the count label is shown later only on entering
		// Count3.
		elementPauseLabel.deactivateWhenHidden=false;
		elementStageLabel.deactivateWhenHidden=false;
		elementCountLabel.deactivateWhenHidden=false;
		
		elementPauseLabel.setVisibleNow(false,true);
		elementStageLabel.setVisibleNow(false,true);
		elementCountLabel.setVisibleNow(false,true);

		
		
		// On extra-wide screens the three vertical sliders' Distance grows by the bottom margin,
		// the exit button's Distance shrinks by the right margin and it moves down by the top
		// margin, and the social button gets the bottom margin and shifts left by the right
		// margin.
		if (MainCamera.IsExtraWide)
		{
			var left = MainCamera.UIMarginLeft;
			var right = MainCamera.UIMarginRight;
			var top = MainCamera.UIMarginTop;
			var bottom = MainCamera.UIMarginBottom;
			
			elementButtonResume.Distance += bottom;
			elementButtonRetry.Distance += bottom;
			elementButtonSound.Distance += bottom;
			elementButtonExit.Distance -= right;
			CSTransform.MoveY(elementButtonExit.go, -top);
			if (elementSocialButton!=null)
			{
				elementSocialButton.Distance += bottom;
				CSTransform.MoveX(elementSocialButton.go, -right);
			}

		}
	}

	
	/// <summary>
	/// Runs the entry actions for s, then records state and stateTime; Update calls it for timed
	/// transitions and the public methods call it for external events. In the Hidden branch it
	/// returns before updating state when the level is not paused, so a timed-out Count0 calls it
	/// again every frame until the level reports paused.
	/// </summary>
	void setState (InternState s)
	{
		if (s == InternState.SlideIn)
		{
			// Animated reveal of everything except the count label; Update then waits for the exit
			// button to finish before entering Visible.
			setNoneCountElements(true);
		}

		else if (s == InternState.SlideOut)
		{
			// Hides every element except the count label, which Count3 shows once the exit button
			// reports Hidden.
			this.elementButtonExit.setVisible(false);
			this.elementButtonRetry.setVisible(false);
			this.elementButtonSound.setVisible(false);
			this.elementButtonResume.setVisible(false);
			this.elementPauseLabel.setVisible(false);
			this.elementBackground.setVisible(false);
			this.elementStageLabel.setVisible(false);
			this.elementCameraBlur.setVisible(false);
			if (elementSocialButton != null) this.elementSocialButton.setVisible(false);
		}

		else if (s == InternState.Hidden)
		{
			if (!GlobalGameOptions.getGlobalGameOptions().levelCore.isPaused ())
				return;

			// Resume the level before notifying context and deactivating, because deactivating the
			// GameObject stops this component's Update.
			GlobalGameOptions.getGlobalGameOptions().levelCore.resumeGameAfterPause ();

			cleanupScreenshot ();
			context.OnScreenFinished (gameObject);
				
			// Snapping everything hidden makes the next show or showToPaused start from hidden
			// elements.
			elements.setVisibleAllNow (false);
			gameObject.SetActive (false);
		}

		else if (s == InternState.SlideInWaitAfterScreenshot)
		{
			// Puts the captured buffer into the share button's RawImage and derives its height
			// from the texture's aspect ratio while keeping its width, e.g. width 200 with a
			// 1920x1080 capture gives height 200 * 1080 / 1920 = 112.5.
			var rawImageGO = UtilEngine.searchChild(socialShareButton,"RawImage");
			var rawImage = rawImageGO.GetComponent<RawImage>();
			rawImage.texture = screenshotTool.screenshotBuffer;
			rawImage.rectTransform.sizeDelta = new Vector2(rawImage.rectTransform.sizeDelta.x,
			                                               rawImage.rectTransform.sizeDelta.x * ((float)rawImage.texture.height/rawImage.texture.width));

		}
		else if (s == InternState.Visible)
		{
			setMostVisible (true);
		}

		else if (s == InternState.InShareScreen)
		{
			// The pause screen is passed as the object to hide during the share screen's own
			// capture and screenshotOverlay as the one to show; setMostVisible(false) then hides
			// buttons and blur, while background and labels stay.
			context.screenshotScreen.show (gameObject,
			                              screenshotTool.screenshotBuffer, 
			                              "share_pause",
			                              InGameGuiScreenScreenshot.ShareContext.Pause,
			                               gameObject,
			                               screenshotOverlay);
			setMostVisible (false);
		}

		else if (s == InternState.Count3)
		{
			// Only Count3 makes the label visible; Count2 and Count1 just wobble it and change the
			// text, and Count0 hides it.
			this.elementCountLabel.setVisible(true);
			this.elementCountLabel.wobble();
			this.elementCountLabel.go.GetComponent<Text>().text = "3";
		}
		else if (s == InternState.Count2)
		{
			this.elementCountLabel.wobble();
			this.elementCountLabel.go.GetComponent<Text>().text = "2";
		}
		else if (s == InternState.Count1)
		{
			this.elementCountLabel.wobble();
			this.elementCountLabel.go.GetComponent<Text>().text = "1";
		}
		else if (s == InternState.Count0)
		{
			this.elementCountLabel.setVisible(false);
		}
		else if (s == InternState.WaitForVisible)
		{
			// Snaps the panel fully visible at once, with no slide animation.
			setNoneCountElements(true, true);
		}

		state = s;
		stateTime = time;
	}


	/// <summary>
	/// Advances element animations, then checks the current state's exit condition; time is
	/// advanced only after the checks, so a state entered this frame records the same time that
	/// this frame's checks used.
	/// </summary>
	public  void Update ()
	{
		this.elements.update ();

		if (state == InternState.SlideInWaitAfterScreenshot)
		{
			// The frame after the screenshot arrives, start the slide-in and broadcast
			// OnShowUpdate through this object's hierarchy.
			this.setState (InternState.SlideIn);
			this.BroadcastMessage("OnShowUpdate");

		}
		else if (state == InternState.SlideIn)
		{
			// The exit button's state stands in for the whole slide animation.
			if (this.elementButtonExit.getVisibleState() == TutorialElementState.Visible)
			{
				this.setState (InternState.Visible);
			}
		}

		else if (state == InternState.SlideOut)
		{
			if (this.elementButtonExit.getVisibleState() == TutorialElementState.Hidden)
			{
				setState(InternState.Count3);
			}
		}
		else if (state == InternState.Count3)
		{
			// perc reaches 1 once 0.75 s of unscaled time have passed; after the slide-out the
			// countdown takes 3 * 0.75 + 0.3 = 2.55 s until Hidden.
			var perc = 	Mathf.Clamp01((time-stateTime)/0.75f);
			if (perc>=1)
			{
				setState(InternState.Count2);
			}
		}
		else if (state == InternState.Count2)
		{
			var perc = 	Mathf.Clamp01((time-stateTime)/0.75f);
			if (perc>=1)
			{
				setState(InternState.Count1);
			}
		}
		else if (state == InternState.Count1)
		{
			var perc = 	Mathf.Clamp01((time-stateTime)/0.75f);
			if (perc>=1)
			{
				setState(InternState.Count0);
			}
		}
		else if (state == InternState.Count0)
		{
			var perc = 	Mathf.Clamp01((time-stateTime)/0.3f);
			if (perc>=1)
			{
				setState(InternState.Hidden);
			}
		}
		else if (state == InternState.WaitForCountdown)
		{
			// Reached from showToCount: 1.75 s here plus the 2.55 s countdown gives 4.3 s until
			// Hidden.
			var perc = 	Mathf.Clamp01((time-stateTime)/1.75f);
			if (perc>=1)
			{
				setState(InternState.Count3);
			}
		}
		else if (state == InternState.WaitForVisible)
		{
			var perc = 	Mathf.Clamp01((time-stateTime)/0.35f);
			if (perc>=1)
			{
				// Snapped visible again just before Visible, whose entry then animates the buttons
				// and blur through setMostVisible.
				setNoneCountElements(true, true);
				setState(InternState.Visible);
			}
		}

		// Escape acts as resume only in Visible; onButtonResumeClick checks the same state.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (state == InternState.Visible)
			{
				onButtonResumeClick();
			}
		}

		time += Time.unscaledDeltaTime;
	}
	
	public void show ()
	{
		this.gameObject.SetActive(true);
		// The state is set before the capture is requested because OnScreenshotAfterTaken acts
		// only in SlideInWaitForScreenshot.
		setState (InternState.SlideInWaitForScreenshot);
		screenshotTool= GameScreenshotTool.createScreenshot(gameObject, true);
		screenshotTool.takeScreenshot();
	}



	public void showToCount()
	{
		this.gameObject.SetActive(true);
		
	
		setState (InternState.WaitForCountdown);
	}

	
	public void showToPaused()
	{
		this.gameObject.SetActive (true);
		setState (InternState.WaitForVisible);
	}

	/// <summary>
	/// Detaches the captured texture from the share button's image and destroys the screenshot
	/// tool's GameObject; the tool is destroyed only when the RawImage child is found, but the
	/// reference is cleared either way.
	/// </summary>
	void cleanupScreenshot()
	{
		var rawImageGO = UtilEngine.searchChild (this.socialShareButton, "RawImage");
		if (rawImageGO!=null)
		{
			var rawImage = rawImageGO.GetComponent<RawImage> ();
			if (rawImage != null) 
			{
				rawImage.texture = null;
			}

			if (screenshotTool!=null)
			{
				GameObject.Destroy (screenshotTool.gameObject);
			}
		}	
		screenshotTool = null;
	}



	public void OnScreenshotBeforeTaken()
	{
		// Refreshes the overlay's texts before the capture; children without an OnShowUpdate
		// handler are ignored.
		screenshotOverlay.BroadcastMessage("OnShowUpdate", SendMessageOptions.DontRequireReceiver);
		
	}
	
	
	public void OnScreenshotAfterTaken()
	{
		if (state == InternState.SlideInWaitForScreenshot)
		{
			setState (InternState.SlideInWaitAfterScreenshot);
		}
	}




	public void onButtonResumeClick()
	{
		if (state == InternState.Visible)
		{
			setState (InternState.SlideOut);
		}
	}

	/// <summary>
	/// Exit and retry both resume the level before asking it to leave or restart; this screen is
	/// not hidden here.
	/// </summary>
	public void onButtonExitClick()
	{
		GlobalGameOptions.getGlobalGameOptions().levelCore.resumeGameAfterPause ();
		GlobalGameOptions.getGlobalGameOptions().levelCore.returnToMainMenuFromPause ();

	}

	public void onButtonRetryClick()
	{
		GlobalGameOptions.getGlobalGameOptions().levelCore.resumeGameAfterPause ();
		GlobalGameOptions.getGlobalGameOptions().levelCore.retryLevelFromPause ();
	}

	public void onButtonShareClick()
	{
		// Sharing needs a captured screenshot, so it does nothing after showToCount or
		// showToPaused.
		if (state==InternState.Visible && screenshotTool != null)
		{
			setState (InternState.InShareScreen);
		}
	}

	/// <summary>
	/// Returns to Visible from the share screen, whose entry slides the buttons and blur back in.
	/// </summary>
	public void OnShareScreenClosed()
	{
		if (state ==InternState.InShareScreen)
		{
			setState (InternState.Visible);
		}
	}

	public void OnDebugShowGameOptionsClick()
	{
		// Unity's object truth test: skipped when no debug screen is assigned or it has been
		// destroyed.
		if (context.debugScreen)
		{
			context.debugScreen.context = context;
			context.debugScreen.gameObject.SetActive(true);
			context.pauseScreen.gameObject.SetActive(false);
		}
	}


	/// <summary>
	/// Toggles buttons and blur only, leaving background and labels as they are; used on entering
	/// Visible and InShareScreen.
	/// </summary>
	void setMostVisible(bool vis)
	{
		this.elementButtonResume.setVisible(vis);
		this.elementButtonRetry.setVisible(vis);
		this.elementButtonSound.setVisible(vis);
		this.elementButtonExit.setVisible(vis);
		var disabled = options.options.DisableScreenshot;
		if (!disabled)
		{
			this.elementSocialButton.setVisible(vis);
		}
		this.elementCameraBlur.setVisible(vis);
	}

	/// <summary>
	/// Shows or hides everything except the count label; now = true snaps elements at once,
	/// otherwise they animate.
	/// </summary>
	void setNoneCountElements(bool vis,bool now = false)
	{
		if (now)
		{
			this.elementButtonResume.setVisibleNow(vis,false);
			this.elementButtonRetry.setVisibleNow(vis,false);
			this.elementButtonSound.setVisibleNow(vis,false);
			this.elementButtonExit.setVisibleNow(vis,false);
			this.elementCameraBlur.setVisibleNow(vis,false);
			this.elementBackground.setVisibleNow(vis, false);
			this.elementPauseLabel.setVisibleNow(vis, false);
			this.elementStageLabel.setVisibleNow(vis, false);
			var disabled = options.options.DisableScreenshot;
			if (!disabled)
			{
				this.elementSocialButton.setVisibleNow(vis,false);
			}
		}
		else
		{
			this.elementButtonResume.setVisible(vis);
			this.elementButtonRetry.setVisible(vis);
			this.elementButtonSound.setVisible(vis);
			this.elementButtonExit.setVisible(vis);
			this.elementCameraBlur.setVisible(vis);
			this.elementBackground.setVisible(vis);
			this.elementPauseLabel.setVisible(vis);
			this.elementStageLabel.setVisible(vis);
			var disabled = options.options.DisableScreenshot;
			if (!disabled)
			{
				this.elementSocialButton.setVisible(vis);
			}
		}
	}
}
