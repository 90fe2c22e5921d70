/*
 * Plays a level intro: the overlay camera renders into a temporary texture shown on
 * overlayRenderer, the stage label is set, and game time is frozen. After a suspend delay, or
 * earlier on a tap, the overlay element grows. Past three quarters of its slide, game time resumes
 * and the context hears OnScreenSoonFinished. When the overlay is fully visible, physics start is
 * broadcast, the texture is released and the object deactivates before the context hears
 * OnScreenFinished. A short intro skips the label and suspend and uses a half-length overlay
 * slide.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelIntroOverlay : MonoBehaviour, ITouchable
{
	public Camera overlayCamera;
	public MeshRenderer overlayRenderer;
	public GameObject overlayObject;
	public float showLevelNameTime = 1.0f;
	public float transitionTime = 1.0f;
	[HideInInspector]
	public InGameGui context;
	[HideInInspector]
	public bool shortIntro;
	
	private Text levelLabel;
	private RenderTexture renderToTexture;
	private float suspendDuration = 0.8f;
	private float showLabelDuration = 0.5f;
	private float showLabelTime;

	private enum InternState {
		None, Suspend, ShowLevelEffect, Done
	};
	
	private TutorialElementList elements;
	private TutorialElement elementLabel;
	private LevelOverlayElement elementOverlay;
	private InternState internState;
	private float stateTime;
	private GameObject introLabel;
	private bool sentSoonDone;
	
	void Awake() {
		if (renderToTexture == null) {
			// The texture is half the main camera's pixel width with matching aspect; e.g. 1920 px
			// at 16:9 gives 960 x 540.
			int textureWidth = (int)(Camera.main.pixelWidth*0.5f);
			int textureHeight = (int)(textureWidth*(1f/Camera.main.aspect));
			renderToTexture = RenderTexture.GetTemporary(textureWidth, textureHeight, 0);
		}
		// The camera draws into the texture, which then serves as _MainTex of the overlay
		// material.
		overlayCamera.targetTexture = renderToTexture;
		overlayRenderer.material.SetTexture("_MainTex", renderToTexture);
	}
	
	// Use this for initialization
	void Start()
	{
		elements = new TutorialElementList(gameObject);
		
		GameObject go = GameObject.Find("IntroStageLabel");
		if (go != null) {
			introLabel = go;
			levelLabel = go.GetComponent<Text>();
			
			GameCore core = GlobalGameOptions.getGlobalGameOptions().levelCore.getCore();
			if (core != null)
			{
				if (core.lastPlayedLevelWasBonusLevel)
				{
					levelLabel.text = ValnerelI18N.instance.getTranslatedFormat(ValnerelI18N.Keys.ingame_bonusstage, core.lastPlayedBonusLevel);
				}
				else
				{
					levelLabel.text = ValnerelI18N.instance.getTranslatedFormat(ValnerelI18N.Keys.ingame_stage_nmb, core.lastPlayedLevel);
				}
			} else {
				levelLabel.text = Application.loadedLevelName;
			}
		}
		
		elementLabel = elements.add(new LevelIntroLabelAnimation(introLabel, 0.6f, 0.4f, 0.4f));
		stateTime = elements.time;
		elementOverlay = elements.add(new LevelOverlayElement(overlayObject, (shortIntro) ? 0.5f : 1f));
		
		// Game time stays frozen until LevelOverlayElement.slideIn sets the scale back to 1.
		TimeEx.gameScale = 0;
		if (shortIntro)
		{
			setState(InternState.ShowLevelEffect);
			elementOverlay.setVisible(true);
		}
		
		TouchDetection.getTouchDetection().addListener(this);
	}
	
	public void OnTutorialElementChange(TutorialElement elem)
	{
		// Once the label is fully shown, a 0.5 s countdown starts in FixedUpdate, and the label is
		// hidden when it runs out.
		if (elem == elementLabel && elem.getVisibleState() == TutorialElementState.Visible) {
			showLabelTime = showLabelDuration;
		}
		// Only the overlay finishing its slide during ShowLevelEffect ends the intro;
		// removeOverlayEffect deactivates this object, so FixedUpdate stops afterwards.
		if (internState == InternState.ShowLevelEffect && elem == elementOverlay && elem.getVisibleState() == TutorialElementState.Visible) {
			setState(InternState.Done);
			UtilEngine.BroadcastAll("OnGlobalLevelPhysicsStarts", null);
			removeOverlayEffect();
			elementLabel.setVisibleNow(false, true);
			context.OnScreenFinished(gameObject);
		}
	}
	
	void setState(InternState s)
	{
		if (s == InternState.ShowLevelEffect) {
			elementOverlay.setVisible(true);
		}
		stateTime = elements.time;
		internState = s;
	}
	
	void FixedUpdate()
	{
		elements.updateFixed(1f);
		if (showLabelTime > 0)
		{
			showLabelTime -= Time.fixedDeltaTime;
			if (showLabelTime <= 0) {
				elementLabel.setVisible(false);
			}
		}
		// The first FixedUpdate leaves None and starts the label; a short intro is already in
		// ShowLevelEffect, so its label is never shown.
		if (internState == InternState.None) {
			setState(InternState.Suspend);
			elementLabel.setVisible(true);
		} else if (internState == InternState.Suspend && elements.time-stateTime > suspendDuration) {
			setState(InternState.ShowLevelEffect);
		} else if (internState == InternState.ShowLevelEffect && elementOverlay.soonDone && !sentSoonDone) {
			context.OnScreenSoonFinished(gameObject);
			sentSoonDone = true;
		}
	}
	
	void removeOverlayEffect()
	{
		overlayCamera.targetTexture = null;
		
		TouchDetection.getTouchDetection().removeListener(this);
		
		// Released after the camera's target is cleared, so the camera no longer draws into the
		// freed texture.
		RenderTexture.ReleaseTemporary(renderToTexture);
		if (levelLabel != null) {
			levelLabel.gameObject.SetActive(false);	
		}
		gameObject.SetActive(false);
	}

	public int getTouchPriority() {
		return 1000;
	}
	
	public TouchCapture onTouchTap(Vector2 worldInputPosition) {
		// A tap can only cut short the Suspend wait; every tap is answered with Capture
		// regardless.
		if (internState != InternState.ShowLevelEffect && internState != InternState.Done && internState != InternState.None) {
			setState(InternState.ShowLevelEffect);
		}
		return TouchCapture.Capture;
	}
	public TouchCapture onTouchSwipeStart(Vector2 worldInputPosition) {
		return TouchCapture.None;
	}
	public void onTouchSwipeUpdate(Vector2 worldInputPosition) {
	}
	public void onTouchSwipeEnd(Vector2 worldInputPosition) {
	}

	public void onTouchStart(Vector2 worldInputPosition)  {}
	public void onTouchUpdate(Vector2 worldInputPosition) {}
	public void onTouchEnd(Vector2 worldInputPosition)    {}
}


/// <summary>
/// Overlay element that grows in and has no slide-out animation.
/// </summary>
class LevelOverlayElement : TutorialElement
{
	public bool soonDone;
	
	public LevelOverlayElement(GameObject go, float time)
		: base(go, time)
	{
	
	}

	protected override void slideIn(float t)
	{
		// Width runs twice as fast as height and is full at t = 0.5; final scale is 2.5 by 2.0.
		float widthT = Mathf.Clamp01(t*2.0f);
		float heightT = t;
		CSTransform.SetScaleXY(go.transform, Interpolate.EaseInExpo(0, 1, widthT, 1) * 2.5f, Interpolate.EaseInExpo(0, 1, heightT, 1) * 2.0f);
		
		// This holds on every call after t passes 0.75, so game time is resumed and soonDone set
		// repeatedly, not just once.
		if (heightT > 0.75f)
		{
			TimeEx.gameScale = 1;
			soonDone = true;
		}
	}
	
	protected override void slideOut(float t)
	{
	}
}
