/*
 * Runs the share screen: it captures the current frame into a texture, shows it with a white flash
 * and a tilt next to share buttons, and on abort slides the picture off-screen before reporting
 * back. An XMachinePlayer holds the states: start moves waitForStart to takeScreenshot, whose
 * entry starts a coroutine that reads the screen at end of frame and fires triggerScreenshotTaken
 * to reach showScreenshot. abortSharing sets continueGame directly, and Update finishes that state
 * by freeing the texture, returning to waitForStart, deactivating and sending OnShareScreenClosed
 * to the listener given to show. All animation is timed with unscaled time.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
public class InGameGuiScreenScreenshot : MonoBehaviour, IXMachineObject
{
	public enum ShareContext
	{
		Finished, Died, Pause
	}

	public GameObject guiStuff;
	public GameObject screenshotShareGui;
	public GameObject whiteBlend;
	public GameObject takeAPictrueSound;
	public GameObject clickSound;
	public GameObject shotContainer;
	public GameObject screenshotImage;
	public GameObject buttonMore;
	public GameObject buttonTwitter;
	public GameObject buttonFacebook;
	public GameObject buttonWhatsapp;
	public GameObject buttonResume;
	public RawImage realIngameScreenshotImage;
	public GameObject buttonGameService;

	TutorialElementList elements;
	ElementYSlider    elementMore;
	ElementYSlider    elementResume;
	ElementYSlider    elementGameService;

	/// <summary>
	/// Capture target, created at screen size on the first capture and reused; destroyed at the end
	/// of continueGame and in OnDestroy.
	/// </summary>
	Texture2D tmpTexture;

	
	XState stateWaitForStart    = new XState ("waitForStart");
	XState stateTakeScreenshot  = new XState ("takeScreenshot");
	XState stateShowScreenshot  = new XState ("showScreenshot");
	XState stateContinueGame    = new XState ("continueGame");
	
	string triggerStart              = "start";
	string triggerScreenshotTaken    = "triggerScreenshotTaken";

	XMachinePlayer behavior;
	GameObject           listener;
	GameObject           hideDuringScreenshot;
	GameObject           showDuringScreenshot;

	string shareTextId = string.Empty;
	/// <summary>
	/// Set once in Start; only its sign is used, so every show tilts the picture the same way until
	/// the component starts again.
	/// </summary>
	float rotationRandom = 0.0f;

	/// <summary>
	/// Keeps show from firing the start trigger before Start has built the machine; on the first
	/// show Start fires it instead.
	/// </summary>
	bool startCalled=false;

	ShareContext shareContext;
	
	/// <summary>
	/// Runs on first activation, which show causes; builds the slide elements and the machine,
	/// fires start and resets the picture transform.
	/// </summary>
	public void Start ()
	{
		float slideTime = 0.5f;

		elements = new TutorialElementList(gameObject);
		elementMore        = elements.add(new ElementYSlider (buttonMore,   slideTime, 240, -150)).setSoftSliding(true);
		elementResume      = elements.add(new ElementYSlider (buttonResume, slideTime, 240, -150)).setSoftSliding(true);
		elementGameService = elements.add(new ElementYSlider (buttonGameService, slideTime, 240, -150)).setSoftSliding(true);
		buttonGameService.SetActive(false);
		
		// On extra-wide screens the three buttons' slide Distance grows by the bottom margin.
		if (MainCamera.IsExtraWide)
		{
			var left = MainCamera.UIMarginLeft;
			var right = MainCamera.UIMarginRight;
			var top = MainCamera.UIMarginTop;
			var bottom = MainCamera.UIMarginBottom;
			elementMore.Distance += bottom;
			elementResume.Distance += bottom;
			elementGameService.Distance += bottom;
		}
		
		rotationRandom = Random.Range(-1.0f, 1.0f);

		createMachine ();

		startCalled = true;

		behavior.setTrigger(triggerStart);
		reset ();
		
	}

	public void show(GameObject listener,
	                 
	                 Texture        realIngameScreenshot,
	                 string shareTextId,
	                 ShareContext   shareContext,
	                 GameObject hideDuringScreenshot = null,
	                 GameObject showDuringScreenshot = null		 )
	{
		// The listener receives OnShareScreenClosed later, and the hide and show objects are
		// swapped only during the capture.
		this.shareTextId = shareTextId;
		this.listener = listener;
		this.shareContext = shareContext;
		this.hideDuringScreenshot = hideDuringScreenshot;
		this.showDuringScreenshot = showDuringScreenshot;
		
		
		// The in-game screenshot is shown only when both the texture and the target RawImage are
		// present.
		if (realIngameScreenshot!=null && realIngameScreenshotImage)
		{
			realIngameScreenshotImage.gameObject.SetActive(true);
			realIngameScreenshotImage.texture = realIngameScreenshot;
		}
		gameObject.SetActive(true);

		// On a repeat show the machine already exists, so start is fired here.
		if (startCalled)
		{
			behavior.setTrigger(triggerStart);
			reset ();
		}
	}

	/// <summary>
	/// Undoes the scale, rotation and offset that Update gave the picture during the previous show,
	/// and hides the shot container until showScreenshot.
	/// </summary>
	void reset()
	{
		shotContainer.SetActive (false);
		var rect = (RectTransform)screenshotImage.transform;
		rect.anchoredPosition = new Vector2 (0, 0);
		rect.localScale = new Vector3 (1, 1, 1);
		rect.rotation = Quaternion.identity;
	}

	public void  playClickSound()
	{
		if (clickSound != null)
		{
			Instantiate(clickSound);
		}
	}

	/// <summary>
	/// Frees the capture texture if the object is destroyed while a capture is held.
	/// </summary>
	void OnDestroy()
	{
		if (tmpTexture != null) 
		{
			Destroy(tmpTexture);
			tmpTexture = null;
		}
	}
	



	
	/// <summary>
	/// continueGame has no trigger; it is reached only by assigning CurrentState in abortSharing,
	/// and Update leaves it by assigning waitForStart.
	/// </summary>
	void createMachine ()
	{
		
		XStateMachine machine = new XStateMachine ("");
		machine.setStartState (this.stateWaitForStart);
		machine.connectTrigger (this.stateWaitForStart, this.stateTakeScreenshot, this.triggerStart);
		machine.connectTrigger (this.stateTakeScreenshot, this.stateShowScreenshot, this.triggerScreenshotTaken);
		
		behavior = new XMachinePlayer (machine, this);
	}

	
	public	void	onNewState		(XState oldState, XState newState, float timeInOldState)
	{
		// guiStuff is shown and its texts refreshed before the capture so they appear in the
		// captured frame.
		if (newState == this.stateTakeScreenshot) 
		{
			guiStuff.SetActive (true);
			var components = transform.GetComponentsInChildren<InGameGuiText>();
			for(int i = 0;i<components.Length;i++)
			{
				components[i].OnShowUpdate();
			}
			StartCoroutine (this.internTakeScreenshot ());
						
		} 
		else if (newState == this.stateShowScreenshot) 
		{
			// guiStuff is hidden again once the capture exists; the white flash starts opaque and
			// Update fades it.
			this.shotContainer.SetActive(true);
			this.guiStuff.SetActive (false);
			this.whiteBlend.SetActive(true);
			this.screenshotShareGui.SetActive(true);
			
			var rawImage = this.screenshotImage.GetComponentInChildren<RawImage>();
			rawImage.texture = tmpTexture;

			elements.setVisibleAll(true);
		}

		else if (newState == this.stateContinueGame)
		{
			elements.setVisibleAll(false);

		}
	}

	void Update ()
	{
		elements.update ();

		var state = behavior.update (Time.unscaledDeltaTime);


		if (state == stateShowScreenshot)
		{
			// Over the first 0.5 s the picture shrinks from scale 1 to 0.8 and turns up to 10
			// degrees in the direction given by the sign of rotationRandom.
			var percIn = behavior.getTimeInStatePercentClamped(0.5f);

			if (percIn<1.0f)
			{
				// scale the screenshot
				
				var shrinkBy = 0.2f;
				var scaleX = 1.0f - Interpolate.EaseInOutSine(0, 1, percIn, 1) * shrinkBy;
				var scaleY = 1.0f - Interpolate.EaseInOutSine(0, 1, percIn, 1) * shrinkBy;
				var angle = Interpolate.EaseInOutSine (0, 1, percIn, 1) * Mathf.Sign(rotationRandom) * 10.0f;
				
				CSTransform.SetScaleXY(screenshotImage.transform, scaleX,scaleY);
				CSTransform.SetRotZ(screenshotImage.transform, angle);
			}



			var percPhaseWhiteFadeOut = behavior.getTimeInStatePercentClamped(0.5f);
			var percPhaseWhiteScaleToZero = behavior.getTimeInStatePercentClamped(0.2f);
			
			// fade out the white flash
			if (percPhaseWhiteFadeOut < 1.0f && whiteBlend!=null)
			{
				var whiteBlendImage = whiteBlend.GetComponent<Image>();
				// The flash alpha is eased from percIn, which spans the same 0.5 s as
				// percPhaseWhiteFadeOut, so it falls from 1 to 0.
				var alpha = 1.0f - Interpolate.EaseOutCirc(0, 1, percIn, 1);
				whiteBlendImage.color = new Color(whiteBlendImage.color.r, whiteBlendImage.color.g, whiteBlendImage.color.b, alpha);
			}

		}
		else if (state == stateContinueGame)
		{
			

			var percIn = behavior.getTimeInStatePercentClamped(0.5f);
			
			if (percIn<1.0f)
			{

				// scale the screenshot
				
				var shrinkBy = 0.2f;
				// The picture starts from the 0.8 scale left by showScreenshot and shrinks to 0.6
				// while moving down by one screen height, e.g. to y = -1080 on a 1080-pixel-high
				// screen.
				var scaleX = 0.8f - Interpolate.EaseInSine(0, 1, percIn, 1) * shrinkBy;
				var scaleY   = 0.8f - Interpolate.EaseInSine(0, 1, percIn, 1) * shrinkBy;
				CSTransform.SetScaleXY(screenshotImage.transform, scaleX,scaleY);

				var moveProgress = Interpolate.EaseInCirc(0, 1, percIn, 1) ;
				var rect = (RectTransform)screenshotImage.transform;
				rect.anchoredPosition = new Vector2(0, -moveProgress*Screen.height);

			}
			else
			{
				// Once the 0.5 s exit is over, release the capture, rearm the machine at
				// waitForStart for the next show, deactivate and notify the listener; the pause
				// screen answers OnShareScreenClosed by returning to Visible.
				var rawImage = this.screenshotImage.GetComponentInChildren<RawImage>();
				rawImage.texture = null;
				GameObject.Destroy(tmpTexture);
				tmpTexture=null;
				behavior.CurrentState = stateWaitForStart;
				this.gameObject.SetActive(false);
				this.listener.SendMessage("OnShareScreenClosed");
			}
		}

	}

	public GameObject getGameObject ()
	{
		return gameObject;
	}

	/// <summary>
	/// Fills the shareTextId format with the stage text, the finish percentage and the gem text;
	/// with 3 of 5 bonuses collected the gem part is " 3/5 " followed by the translated gem word,
	/// and it stays empty when the level has no bonuses.
	/// </summary>
	string generateShareString()
	{
		var levelCore = GlobalGameOptions.getGlobalGameOptions().levelCore;
		
		int bonusTotalCount = levelCore.currentSession.bonusCount;
		int bonusCollected = levelCore.currentSession.collectedBonus;
		var playedLevel     = levelCore.getCore() == null ? -1: levelCore.getCore().lastPlayedLevel;
		
		
		
		var stage = string.Empty;
		int percent = GlobalGameOptions.getGlobalGameOptions().levelCore.currentSession.getLevelFinishPercentAsInt ();
		var percStr = string.Empty + percent;
		var bonusString = string.Empty;
		if (bonusTotalCount > 0)
		{
			bonusString = string.Format (" {0}/{1} {2}", bonusCollected, bonusTotalCount, 
			                             ValnerelI18N.instance.getTranslated (ValnerelI18N.Keys.legend_gems));
		}
		
		// Bonus levels use the bonus-stage text; without a core the else branch formats stage -1,
		// the fallback value of playedLevel.
		var core = levelCore.getCore ();
		if (core)
		{
			if ( core.lastPlayedLevelWasBonusLevel)
			{
				stage = ValnerelI18N.instance.getTranslatedFormat(ValnerelI18N.Keys.ingame_bonusstage, core.lastPlayedBonusLevel);
			}
			else
			{
				stage = ValnerelI18N.instance.getTranslatedFormat(ValnerelI18N.Keys.ingame_stage_nmb, core.lastPlayedLevel);
			}
		}
		else
		{
			stage = ValnerelI18N.instance.getTranslatedFormat(ValnerelI18N.Keys.ingame_stage_nmb, playedLevel);
		}

		return ValnerelI18N.instance.getTranslatedFormat(shareTextId, stage, percStr, bonusString);
	}

	/// <summary>
	/// Each share action only logs the generated text.
	/// </summary>
	public void shareWithTwitter ()
	{
		Debug.Log ("Send Twitter: " + generateShareString ());
	}

	public void shareWithOther()
	{
		Debug.Log ("Send Generic: " + generateShareString ());
	}

	public void shareWithFacebook ()
	{
		Debug.Log ("Send Facebook: " + generateShareString ());
	}

	public void shareWithWhatsApp ()
	{
		Debug.Log ("Send WhatsApp: " + generateShareString ());
	}

	public void shareWithInstagramm()
	{
		Debug.Log ("Send Instagramm: " + generateShareString ());
	}

	/// <summary>
	/// Does nothing unless the game service reports Connected; the Died context opens the
	/// catch-count view, and Pause and Finished open achievements.
	/// </summary>
	public void OnGameCenterButton ()
	{
		var levelCore = GlobalGameOptions.getGlobalGameOptions().levelCore;
		if (levelCore!=null && levelCore.getCore())
		{
			var connState = levelCore.getCore().gameService.getConnectState();
			if (connState != ConnectState.Connected)
				return;

			switch (shareContext)
			{
				case ShareContext.Died:
					levelCore.getCore().gameService.showCatchcountUi();
					break;
				case ShareContext.Pause:
				case ShareContext.Finished:
					levelCore.getCore().gameService.showAchievementUi();
					break;
			}
		}
	}

	public void abortSharing()
	{
		// Starts the slide-out unless it is already running.
		if (behavior.CurrentState != stateContinueGame)
		{
			behavior.CurrentState = stateContinueGame;
		}
	}

	/// <summary>
	/// The hide and show objects are swapped for the captured frame only; waiting for end of frame
	/// lets that frame render before ReadPixels copies the whole screen into tmpTexture and Apply
	/// uploads it, and the trigger fires before the objects are restored.
	/// </summary>
	IEnumerator internTakeScreenshot()
	{
		if (takeAPictrueSound!=null)
		{
			Instantiate(takeAPictrueSound);
		}

		if (tmpTexture==null)
		{
			tmpTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		}

		if (hideDuringScreenshot)
			hideDuringScreenshot.SetActive(false);

		if (showDuringScreenshot)
			showDuringScreenshot.SetActive(true);


		yield return new WaitForEndOfFrame();
		tmpTexture.ReadPixels(new Rect(0, 0,Screen.width, Screen.height), 0, 0, false);
		tmpTexture.Apply();

		behavior.setTrigger(triggerScreenshotTaken);

		if (hideDuringScreenshot)
			hideDuringScreenshot.SetActive(true);
		if (showDuringScreenshot)
			showDuringScreenshot.SetActive(false);


	}




}
