/*
 * Plays a level intro: an intro label, then an overlay effect that a second camera renders into a
 * temporary texture. Awake sizes and binds that texture, and Start builds a TutorialElementList
 * clocked in FixedUpdate and sets TimeEx.gameScale to 0. FixedUpdate moves a small state machine
 * forward. OnTutorialElementChange, reached through the list's SendMessage, ends the intro once
 * the overlay is fully visible: it broadcasts the physics start, frees the texture, notifies the
 * context and deactivates this object.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialLevelIntroOverlay : MonoBehaviour
{
    public Camera overlayCamera;

    public MeshRenderer overlayRenderer;

    public GameObject overlayObject;

    [HideInInspector]
    public InGameGui context;

    private Text levelLabel;

    private RenderTexture renderToTexture;

    private TutorialElementList elements;

    private TutorialElement elementLabel;

    private LevelOverlayElement elementOverlay;

    private InternState internState = InternState.None;
    private float stateTime;

    private enum InternState
    {
        None = 0, InitLevelName, Suspend, ShowLevelEffect, Done
    }

    GameObject introLabel;

    private void Awake()
    {
        if (this.renderToTexture == null)
        {
            // Half the main camera's pixel size, keeping its aspect; for example, 1920 px at 16:9
            // gives 960 x 540.
            int width = (int)(Camera.main.pixelWidth * 0.5f);
            int height = (int)(width * (1f / Camera.main.aspect));
            this.renderToTexture = RenderTexture.GetTemporary(width, height, 0);
        }
        this.overlayCamera.targetTexture = renderToTexture;

        overlayRenderer.material.SetTexture("_MainTex", renderToTexture);
    }

    private void Start()
    {
        elements = new TutorialElementList(gameObject);

        introLabel = GameObject.Find ("IntroStageLabel");

        elementLabel = elements.add(new TutorialTextFadeInElement(introLabel, 1f, 1f, 1f));

        stateTime = elements.time;

        elementOverlay = elements.add(new LevelOverlayElement(overlayObject, 1f));

        // to be sure that nothing is moving
        TimeEx.gameScale = 0f;

        // Because the state is set straight to Suspend, the first FixedUpdate after the clock
        // moves goes on to ShowLevelEffect.
        internState = InternState.Suspend;
        stateTime = elements.time;
    }

    public void OnTutorialElementChange(TutorialElement elem)
    {
        // Reached only when the label's fade-in has completed while in InitLevelName.
        if (internState == InternState.InitLevelName && elem == elementLabel && elem.getVisibleState() == TutorialElementState.Visible)
        {
            internState = InternState.Suspend;
            stateTime = elements.time;
        }

        // The overlay reaching full visibility ends the intro; stateTime is stamped before
        // cleanup.
        if (internState == InternState.ShowLevelEffect && elem == elementOverlay && elem.getVisibleState() == TutorialElementState.Visible)
        {
            internState = InternState.Done;
            stateTime = elements.time;

            UtilEngine.BroadcastAll("OnGlobalLevelPhysicsStarts"); // wake up Valnerel

            removeOverlayEffect();
            context.OnScreenFinished(this.gameObject);
        }
    }

    /// <summary>
    /// Makes the soon-finished notice and the music start happen once.
    /// </summary>
    bool sentSoonDone;

    void FixedUpdate()
    {
        // The clock advances before the state checks, so on the first step after Start
        // elements.time already exceeds stateTime.
        elements.updateFixed();        

        if (internState == InternState.None)
        {
            internState = InternState.InitLevelName;
            elementLabel.setVisible(true);
        }
        else if (internState == InternState.Suspend && elements.time - stateTime > 0.0f)
        {
            internState = InternState.ShowLevelEffect;
            elementLabel.setVisible(false);
            elementOverlay.setVisible(true);
        }
        else if (internState == InternState.ShowLevelEffect && elementOverlay.soonDone && !sentSoonDone)
        {
            // Fires once the overlay reports soonDone, ahead of the final Done transition;
            // background music starts only if an object named "BackgroundMusic" exists and is not
            // already playing.
            context.OnScreenSoonFinished(this.gameObject);

            var music = GameObject.Find("BackgroundMusic");
            if (music)
            { 
                var audio = music.GetComponent<AudioSource>();
                if (!audio.isPlaying)
                {
                    audio.Play();
                }
            }

            sentSoonDone = true;
        }
    }

    private void removeOverlayEffect()
    {
        // Detaches the camera from the texture before handing the texture back to the temporary
        // pool.
        this.overlayCamera.targetTexture = null;

        RenderTexture.ReleaseTemporary(this.renderToTexture);

        if (this.levelLabel != null)
        {
            this.levelLabel.gameObject.SetActive(false);
        }

        gameObject.SetActive(false);
    }
}
