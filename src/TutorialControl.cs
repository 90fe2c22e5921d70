/*
 * Runs the tutorial as a chain of sections over a shared set of tutorial elements. Start builds
 * the elements, registers all but the skip button in elementList, and queues the sections in a
 * fixed order, with the first one upcoming. One frame later a coroutine points the scene's wand
 * listener at this object and deactivates the scene's WitchAi. Each Update moves the skip button
 * on real time and the other elements on game time, reports finished slides to the current
 * section, installs the upcoming section once the current one is Done, and updates it. Game events
 * are forwarded to the current section, and finishLevel runs after the last section.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialControl : MonoBehaviour
{
    const float slideTime = 0.75f;
    const float slideTimeShort = 0.6f;

    public int startBorder = 300;

    public Button buttonTutSkip;
    public Text textTut;
    public GameObject bonusPanel;
    public GameObject progressPanel;
    public GameObject fairyPanel;
    public GameObject witch;
    public GameObject spawnWitchPrefab;
    public GameObject hud;
    public GameObject tutorialEncouragePrefab;
    public GameObject endlessLevel;
    public Text debugLabel;
    public GameObject drawHand;
    public GameObject overcomeHand;
    public GameObject mushroomPrefab;
    public GameObject drawProtectShield;
    public GameObject shouldNotOvertake;
    public GameObject awesomeContainer;
    public GameObject bonusPrefab;
    public GameObject wrong;
    public ValnerelController valnerel;
    public LayerMask groundMask;
    public MagicWand wand;
    public GameObject right;
    public GameObject witchFireballProjectile;
    public GameObject successSound;
    public GameObject wrongSound;
    public GameObject successStepSound;
    public GameObject skipTutorialLabel;
    public GameObject finishLine;
    public GameObject sfxGuiElementAppear;
    public GameObject sfxTextAppear;

    /// <summary>
    /// Not read in this class.
    /// </summary>
    internal string nextText = string.Empty;

    /// <summary>
    /// time adds up TimeEx.GameDeltaTime and is the clock that sections and elementList run on.
    /// </summary>
    internal float time, startBonusSlideInTime;

    /// <summary>
    /// Set on the first skip click; any later clicks return at once.
    /// </summary>
    internal bool aborted;

    internal TutorialElement tutorialSkipButton;
    internal TutorialElement tutorialSkipButtonLabel;
    internal TutorialTextboxElement tutorialText;
    internal TutorialElement tutorialWitch;
    internal TutorialHighlightGuiElement tutorialBonusPanel;
    internal TutorialHighlightGuiElement tutorialProgressPanel;
    internal TutorialHighlightGuiElement tutorialFairyPanel;
    internal TutorialElement tutorialHandDraw;
    internal TutorialElement tutorialHandOvercome;
    internal TutorialElement tutorialHandProtect;
    internal TutorialElement tutorialNoOvertake;
    internal TutorialRightElement tutorialRight;
    internal TutorialAwesomeElement tutorialAwesome;

    /// <summary>
    /// Elements driven on game time; the skip button is kept out of this list and advanced
    /// separately on unscaledTime.
    /// </summary>
    List<TutorialElement> elementList = new List<TutorialElement>();

    /// <summary>
    /// A non-null upcommingSection means a transition is pending; Update installs it once
    /// currentSection is null or Done.
    /// </summary>
    internal TutorialSection currentSection, upcommingSection;
    List<TutorialSection> sectionList = new List<TutorialSection>();

    float unscaledTime;

    // Use this for initialization
    void Start()
    {
        // Final opacity for the four hand and hint fade-in elements.
        float elementAlpha = 0.7f;

        // Not added to elementList; Update drives it on the unscaled clock instead.
        tutorialSkipButton = new TutorialSkipTutorialElement(buttonTutSkip.gameObject, slideTimeShort);
        tutorialSkipButtonLabel = new TutorialSkipTutorialLabelElement(skipTutorialLabel.gameObject, slideTimeShort);

        elementList.Add(tutorialSkipButtonLabel);

        tutorialText = new TutorialTextboxElement(textTut.transform.parent.gameObject, slideTimeShort);
        elementList.Add(tutorialText);
        tutorialText.SetShowSound(sfxTextAppear);

        tutorialWitch = new WitchControll(witch, this);
        elementList.Add(tutorialWitch);

        /* GUI */
        tutorialBonusPanel = new TutorialHighlightGuiElement(bonusPanel, TutorialHighlightGuiElement.CenterStuff.left, 0.5f, slideTimeShort);
        elementList.Add(tutorialBonusPanel);

        tutorialProgressPanel = new TutorialHighlightGuiElement(progressPanel, TutorialHighlightGuiElement.CenterStuff.center, 0.5f, slideTimeShort);
        elementList.Add(tutorialProgressPanel);

        tutorialFairyPanel = new TutorialHighlightGuiElement(fairyPanel, TutorialHighlightGuiElement.CenterStuff.right, 0.5f, slideTimeShort);
        elementList.Add(tutorialFairyPanel);

        tutorialHandDraw = new TutorialFadeInElement(drawHand, 0.4f, elementAlpha);
        elementList.Add(tutorialHandDraw);

        tutorialHandOvercome = new TutorialFadeInElement(overcomeHand, 0.4f, elementAlpha);
        elementList.Add(tutorialHandOvercome);

        tutorialHandProtect = new TutorialFadeInElement(drawProtectShield, 0.4f, elementAlpha);
        elementList.Add(tutorialHandProtect);

        tutorialNoOvertake = new TutorialFadeInElement(shouldNotOvertake, 0.4f, elementAlpha);
        elementList.Add(tutorialNoOvertake);

        tutorialRight = new TutorialRightElement(right, slideTimeShort, -177f, 37f);
        elementList.Add(tutorialRight);

        tutorialAwesome = new TutorialAwesomeElement(awesomeContainer, slideTimeShort);
        elementList.Add(tutorialAwesome);
        tutorialAwesome.setVisible(false);

        foreach (TutorialElement elem in elementList)
        {
            // Sends OnShowUpdate to every element's object and its children; DontRequireReceiver
            // avoids an error where no handler exists.
            elem.getGameObject().BroadcastMessage("OnShowUpdate", SendMessageOptions.DontRequireReceiver);
        }

        // Shows the label without a slide and hides it again at once, so it ends up hidden.
        tutorialSkipButtonLabel.setVisibleNow(true);
        tutorialSkipButtonLabel.setVisibleNow(false);

        // The order here is the tutorial's order: getNextSection walks this list, and the last
        // entry is where a skip jumps to.
        sectionList.Add(new TutorialSectionIntro(this));
        sectionList.Add(new TutorialSectionDraw(this));
        sectionList.Add(new TutorialSectionDrawOvercome(this));
        sectionList.Add(new TutorialSectionOvertakeWitch(this));
        sectionList.Add(new TutorialSectionBonus(this));
        sectionList.Add(new TutorialSectionLevel(this));
        sectionList.Add(new TutorialSectionExhaustion(this));
        sectionList.Add(new TutorialSectionDone(this));

        // currentSection is still null, so the first Update installs this section.
        upcommingSection = sectionList[0];

        StartCoroutine(waitForStart());
    }

    internal void playSound(GameObject soundObject)
    {
        this.playSound(soundObject, 1, 1);
    }

    /// <summary>
    /// Pitch rises with progress as 1 + collected / numToCollect * 0.4; for example, 2 of 4 gives
    /// 1.2. The one-argument overload passes 1 of 1, which gives 1.4.
    /// </summary>
    internal void playSound(GameObject soundObject, int collected, int numToCollect)
    {
        if (soundObject == null)
        {
            return;
        }

        // The instantiated sound object is not destroyed here.
        GameObject go = Instantiate(soundObject);
        AudioSource audioSource = go.GetComponent<AudioSource>();

        if (audioSource)
        {
            audioSource.pitch = 1 + ((float)collected / numToCollect) * 0.4f;
        }
    }

    private IEnumerator waitForStart()
    {
        // Waits for the end of the first frame before searching the scene.
        yield return new WaitForEndOfFrame();

        // disable real controls
        MagicWand sceneWand = GameObject.FindObjectOfType<MagicWand>();
        if (sceneWand != null)
        {
            sceneWand.listener = this.gameObject;
        }

        // disable real witch
        WitchAi realWitch = FindObjectOfType<WitchAi>();
        if (realWitch)
        {
            realWitch.gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        unscaledTime += Time.unscaledDeltaTime;
        // update returns true on the call in which a slide finished; that is when the section gets
        // notified.
        bool slideFinished = tutorialSkipButton.update(unscaledTime);

        if (slideFinished)
        {
            if (currentSection != null)
            {
                currentSection.onTutorialElementStateChange(tutorialSkipButton);
            }
        }

        time += TimeEx.GameDeltaTime;

        foreach (TutorialElement elem in elementList)
        {
            slideFinished = elem.update(time);

            if (slideFinished)
            {
                if (currentSection != null)
                {
                    currentSection.onTutorialElementStateChange(elem);
                }
            }
        }

        if (upcommingSection != null)
        {
            // This runs after the element updates, so a newly installed section gets init(time),
            // then start(), then its first update in the same frame.
            if (currentSection == null || currentSection.state == TutorialSectionState.Done)
            {
                currentSection = upcommingSection;
                upcommingSection = null;

                currentSection.init(time);
                currentSection.start();

                setDebugText(currentSection.GetType().Name);
            }
        }

        if (currentSection != null)
        {
            currentSection.update(time);
        }
    }

    /// <summary>
    /// Aborts the current section and queues the last section. Clearing the list makes
    /// getNextSection return null, so when that last section calls onSectionDone, ButtonNextClicked
    /// goes straight to finishLevel.
    /// </summary>
    public void ButtonSkipClicked()
    {
        if (aborted)
        {
            return;
        }

        aborted = true;

        tutorialSkipButton.setVisible(false);

        if (currentSection != null)
        {
            currentSection.abort();
        }

        TutorialSection lastSection = sectionList[sectionList.Count - 1];

        upcommingSection = lastSection;
        sectionList.Clear();
    }

    /// <summary>
    /// Returns the entry after currentSection. It returns null when currentSection is last or not
    /// in the list, as after a skip clears it.
    /// </summary>
    private TutorialSection getNextSection()
    {
        bool foundCurrent = false;

        foreach (TutorialSection sectionInList in sectionList)
        {
            if (foundCurrent)
            {
                // should be the next section now
                return sectionInList;
            }

            if (sectionInList == currentSection)
            {
                // next one is the one we want
                foundCurrent = true;
            }
        }

        return null;
    }

    internal void onSectionDone()
    {
        ButtonNextClicked();
    }

    /// <summary>
    /// Ignored while a transition is pending or no section is running, so repeated calls cannot
    /// skip ahead more than one section per install.
    /// </summary>
    public void ButtonNextClicked()
    {
        if (upcommingSection != null)
        {
            return;
        }

        if (currentSection == null)
        {
            return;
        }

        TutorialSection next = getNextSection();
        if (next == null)
        {
            currentSection.finish();
            setDebugText("Done. Tutorial end.");

            finishLevel();
        }
        else
        {
            // upcommingSection is set before finish(), so the guard above turns away further calls
            // until Update installs the next section.
            this.upcommingSection = next;
            currentSection.finish();
            setDebugText("Transition " + currentSection.GetType().Name + " -> " + upcommingSection.GetType().Name);
        }
    }

    public void OnGlobalStopGameLogic()
    {
        // Deactivates the objects of the three highlight panels directly.
        tutorialBonusPanel.go.SetActive(false);
        tutorialProgressPanel.go.SetActive(false);
        tutorialFairyPanel.go.SetActive(false);
    }

    public void setDebugText(string label)
    {
        if (debugLabel != null)
        {
            debugLabel.text = label;
        }
    }

    public void onMagicEnd(MagicLine line)
    {
        if (currentSection != null)
        {
            currentSection.onMagicEnd(line);
        }
    }

    public void onMagicPathHitByProjectile(GameObject projectile)
    {
        if (currentSection != null)
        {
            currentSection.onMagicPathHitByProjectile(projectile);
        }
    }

    public void onWitchFireballHitValnerel()
    {
        if (currentSection != null)
        {
            currentSection.onWitchFireballHitValnerel();
        }
    }

    public void onFireballShot()
    {
        if (currentSection != null)
        {
            currentSection.onFireballShot();
        }
    }

    public void onTryOvertakeValnerel()
    {
        if (currentSection != null)
        {
            currentSection.onTryOvertakeValnerel();
        }
    }

    internal void updateAwesomeText()
    {
        // Random.Range with int arguments excludes the upper bound, so this picks key suffix 1, 2
        // or 3.
        int random = UnityEngine.Random.Range(1, 4);
        string text = ValnerelI18N.instance.getTranslated("tutorial_encourage_" + random);
        tutorialAwesome.getGameObject().transform.GetChild(0).GetComponent<Text>().text = text;
    }

    private IEnumerator removeEncouragementAfterTime(GameObject go)
    {
        // Destroys the given object after a random 1.5 to 2 seconds.
        yield return new WaitForSeconds(UnityEngine.Random.Range(1.5f, 2f));
        Destroy(go);
    }

    private void finishLevel()
    {
        // Shows, then hides, both panels using the immediate setter, so they end hidden.
        tutorialProgressPanel.setVisibleNow(true, false);
        tutorialBonusPanel.setVisibleNow(true, false);

        tutorialProgressPanel.setVisibleNow(false, false);
        tutorialBonusPanel.setVisibleNow(false, false);

        tutorialRight.setVisible(false);
        tutorialWitch.setVisible(true);
        tutorialSkipButton.setVisible(false);
        tutorialText.setVisible(false);
        tutorialNoOvertake.setVisible(false);
        tutorialHandDraw.setVisible(false);
        tutorialHandProtect.setVisible(false);
        tutorialHandOvercome.setVisible(false);

        // The visibility requests above are made before every element is marked aborted;
        // TutorialTextFadeInElement.setVisible, for example, returns early once aborted is set.
        foreach (TutorialElement element in elementList)
        {
            element.aborted = true;
        }
    }
}
