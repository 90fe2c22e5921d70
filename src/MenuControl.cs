/*
 * Drives the main menu as one state machine. Start gathers scene objects and wraps each menu
 * widget in a slide or fade element held in one shared list. A coroutine then picks either the
 * intro sequence or a direct fade into level selection. setState applies each state's entry
 * effects, such as showing or hiding elements, playing sounds and toggling panels, and records
 * when the state began. Update advances the element list, moves the camera by the time spent in
 * the current state, and switches state when a timed phase ends. Button handlers and level-select
 * callbacks only act in the states they check for, so clicks during a transition are ignored.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class MenuControl : MonoBehaviour
{
    /// <summary>
    /// Marker written to the game core's last menu state before a level starts or savegames are
    /// wiped. When the menu scene loads and finds it, the intro is skipped and the menu fades
    /// straight into level selection.
    /// </summary>
    public const string LEVEL_SELECT = "LEVEL_SELECT";

    /// <summary>
    /// Static, so it survives scene reloads. Once it is set on Android, ShowWelcomeMenu stops
    /// trying to connect to the game service automatically for the rest of the process.
    /// </summary>
    public static bool firstGameCenterConnectionTryout = false;

    /// <summary>
    /// "Slide" states are timed transitions, ended either in Update or by a callback, while "Show"
    /// states wait for input. Done is entered once a level start has been requested, and Update has
    /// no branch for it.
    /// </summary>
    enum InternState
    {
        WaitForFirstFrame,
        SlideDirectlyToLevelSelectInit,
        SlideDirectlyToLevelSelect,

        ShowTeamLogo,  //ganz Anfang, nach topcloud
        SlideFromTopToBottom, //Fade von oben nach unten
        SlideToWelcomeMenu, //Slide Valnerel und Play Buttons hoch
        ShowWelcomeMenu, //Abspielen-Button aktiv
        SlideToTeamValnerel, //von Abspielen-Button zu Team Valnerel
        ShowAboutTeamValnerel, //infos zu musik
        SlideBackFromTeamValnerel, //zurück zu Abspielen-Button
        SlideToLevelSelect, //von Abspielen-Button zur Levelauswahl
        ShowLevelSelect, //Levelauswahl Show
        SlideBackFromLevelSelect, //Levelauswahl Slide zurück
        SlideBackFromLevelSelectToStartLevel, //Levelauswahl Slide nach unten rechts und Hide Levelauswahl
        SlideToPlayVeryFirstLevel,
        SlideToGameService,
        ShowGameService,
        SlideBackFromGameService,
        SlideToLangSelect,
        ShowLangSelect,
        SlideBackFromLangSelect,
        Done
    }

    public Text textVersion;

    public GameObject buttonPlay;
    public GameObject buttonTeamValnerel;
    public GameObject buttonGameCenter;
    public GameObject buttonStatistics;
    public GameObject buttonDeleteAll;
    public GameObject buttonSound;
    public GameObject imageLogo;
    public GameObject logoOverlay;
    public RectTransform aboutTeamValnerel;
    public GameObject buttonTeamTwitter;
    public GameObject buttonTeamFacebook;
    public GameObject buttonTeamHomepage;
    public GameObject buttonTeamBack;

    public GameObject panelPageIndicator;
    public GameObject panelStatisticLegend;
    public GameObject panelLevelSelect;
    public GameObject panelFadeOverlay;

    public GameObject buttonQuit;
    public GameObject panelGameService;

    public GameObject buttonBonusLevel;
    public Text textLevelSelectLabel;
    public GameObject sfxTeamLogo;
    public GameObject sfxCameraMove;
    public GameObject sfxButtonClick;
    public GameObject selectLanguageButtonPrefab;
    public GameObject panelSelectLanguage;
    public GameObject buttonSelectLanguage;
    public GameObject panelSelectLanguageOverlay;
    /// <summary>
    /// The 3D menu camera, driven through three normalized axes; this class writes it only through
    /// the setCamera methods.
    /// </summary>
    MenuCamera3D camera;

    InternState _state = InternState.WaitForFirstFrame;
    InternState state { get { return _state; } set { _state = value; } }

    /// <summary>
    /// time copies the element list's clock every frame, and stateTime holds that clock from the
    /// moment the current state was entered. Every timed phase therefore measures its elapsed
    /// seconds as time - stateTime.
    /// </summary>
    float time = 0;
    float stateTime = 0;
    /// <summary>
    /// The last requested camera position, kept unclamped. cameraReferencePoint is a snapshot of
    /// it, used as the start of SlideToTeamValnerel and as the end of SlideBackFromTeamValnerel.
    /// </summary>
    Vector3 cameraPosition;
    Vector3 cameraReferencePoint;
    /// <summary>
    /// Filled, together with playLevel, from the level-select panel when a level is chosen, and -1
    /// until then.
    /// </summary>
    int playLevelIndex = -1;

    /// <summary>
    /// Owns every menu element; its update call animates them all and provides the clock this class
    /// reads.
    /// </summary>
    TutorialElementList elements;

    MenuButtonYSlider elementPlay;
    MenuButtonYSlider elementTeamValnerel;
    MenuButtonYSlider elementGameCenter;
    MenuButtonYSlider elementSound;
    TutorialElement elementLogo;

    MenuButtonXSlider elementTeamTwitter;
    MenuButtonXSlider elementTeamFacebook;
    MenuButtonXSlider elementTeamHomepage;
    MenuButtonXSlider elementTeamBack;
    
    MenuButtonXSlider elementStatistics;

    MenuButtonYSlider elementQuit;

    TutorialElement elementGameCenterPanel;

    public TutorialElement elementStatisticLegend;
    public TutorialElement elementPageIndicator;
    TutorialElement elementVersion;

    MenuButtonYSlider elementBonusLevel;
    public TutorialElement elementLevelSelectLabel;

    public TutorialElement elementPanelDeleteAll;
    public MenuButtonXSlider elementDeleteAll;
    public GameObject panelDeleteAll;

    TutorialElement elementSelectLanguagePanel;
    TutorialElement elementSelectLanguagePanelOverlay;
    TutorialElement elementSelectLanguageButton;

    /// <summary>
    /// Overview of "Stage_1" from the current savegame, handed to the level-select panel and to the
    /// game-service panel.
    /// </summary>
    WorldOverview worldInfo;
    string playLevel;

    GameCore core;

    // Use this for initialization
    void Start()
    {
        // The game core sits on another object found by name. Its last menu state decides whether
        // the intro is skipped.
        GameObject gameCore = GameObject.Find("GameCore");
        this.core = (gameCore == null) ? null : gameCore.GetComponent<GameCore>();
        this.aboutTeamValnerel.gameObject.SetActive(false);
        this.elements = new TutorialElementList(gameObject);
        this.camera = GetComponent<MenuCamera3D>();
        // The camera starts at the top (y = 1), and that position is stored as the reference so
        // the intro can slide down from there.
        this.setCameraWithReference(0.5f, 1f, 0f);
        this.createElements();
        this.logoOverlay.SetActive(true);
        this.worldInfo = SaveGame.getCurrent().getWorldOverview("Stage_1");
        this.panelLevelSelect.SetActive(false);
        // Both elements are hidden at once, without animation; the version label fades in later on
        // ShowWelcomeMenu.
        this.elementStatisticLegend.setVisibleNow(false, false);
        this.elementVersion.setVisibleNow(false, false);

        this.elementSelectLanguagePanel.setVisibleNow(false, false);
        this.elementSelectLanguagePanelOverlay.setVisibleNow(false, false);

        if (this.textVersion != null)
        {
            this.textVersion.text = "v. " + GameCore.VERSION;
        }

        // panel steht immer und wird bei bedarf ausgeblendet
        this.panelFadeOverlay.SetActive(true);


        // On the direct path the overlay must already be opaque black on the first frame, or the
        // menu would flash before the fade-in starts.
        if (goDirectlyToLevelSelect())
        {
            //set color zero before first updateframe of LevelSelect
            this.panelFadeOverlay.GetComponent<Image>().color = new Color(0f, 0f, 0f, 1f);
        }

        // The rest of startup waits for the end of the frame so the level-select panel has
        // finished its layout.
        StartCoroutine(continueStartLater());
    }

    /// <summary>
    /// Initializes the level-select panel with the world info and the core's last level group. It
    /// then either enters the direct level-select path, which keeps the black overlay, or waits one
    /// more frame, hides the overlay and starts the intro with the team logo.
    /// </summary>
    IEnumerator continueStartLater()
    {
        //wait for levelselect to set random story and set field sizes
        yield return new WaitForEndOfFrame();
        this.panelLevelSelect.GetComponent<MenuLevelSelect>().init(this.worldInfo, this, this.core.lastLevelGroupIndex);

        if (goDirectlyToLevelSelect())
        {
            this.setState(InternState.SlideDirectlyToLevelSelectInit);
            yield break;
        }

        //wait for levelselect to set field sizes
        yield return new WaitForEndOfFrame();

        //panel hide, wenn normaler lauf ohne sonderzustände
        this.panelFadeOverlay.SetActive(false);

        //normal weiter
        this.setState(InternState.ShowTeamLogo);
    }

    /// <summary>
    /// Checked in both Start and continueStartLater. The first check colours the overlay, and the
    /// second picks which path the menu takes.
    /// </summary>
    bool goDirectlyToLevelSelect()
    {
        return this.core.lastMenuState == LEVEL_SELECT;
    }

    /// <summary>
    /// Wraps each widget in an animated element and adds it to the shared list, so one update call
    /// in Update animates them all. Vertical welcome buttons use Y-sliders and side buttons use
    /// X-sliders; the numeric arguments go to the element constructors as given.
    /// </summary>
    void createElements()
    {
        // Base value for the welcome buttons, with each later button using a small offset from it
        // (0.05, 0.09, 0.25).
        float y = 0.5f;
        this.elementPlay = this.elements.add(new MenuButtonYSlider(this.buttonPlay, y, 300f, -95f));
        this.elementTeamValnerel = this.elements.add(new MenuButtonYSlider(this.buttonTeamValnerel, y + 0.05f, 130f, -60f));
        this.elementGameCenter = this.elements.add(new MenuButtonYSlider(this.buttonGameCenter, y + 0.09f, 150f, -80f));
        this.elementSound = this.elements.add(new MenuButtonYSlider(this.buttonSound, y + 0.25f, 170f, -100f));
        this.elementLogo = this.elements.add(new TutorialFadeInElement(this.imageLogo, 1f, 0.3f, 1f, 1f));

        float x = 0.5f;
        this.elementTeamBack = this.elements.add(new MenuButtonXSlider(this.buttonTeamBack, x, -110f, 8f));
        this.elementTeamFacebook = this.elements.add(new MenuButtonXSlider(this.buttonTeamFacebook, x + 0.1f, -110f, 8f));
        this.elementTeamTwitter = this.elements.add(new MenuButtonXSlider(this.buttonTeamTwitter, x + 0.3f, -110f, 8f));
        this.elementTeamHomepage = this.elements.add(new MenuButtonXSlider(this.buttonTeamHomepage, x + 0.2f, -110f, 8f));

        this.elementSelectLanguageButton = this.elements.add(new TutorialFadeInElement(this.buttonSelectLanguage, x + 0.2f, 1f, 1f));

        this.elementStatistics = this.elements.add(new MenuButtonXSlider(this.buttonStatistics, x + 0.2f, -110f, 8f));
        this.elementStatisticLegend = this.elements.add(new MenuStatisticLegentRotate(this.panelStatisticLegend, 0.6f));
        this.elementPageIndicator = this.elements.add(new MenuButtonYSlider(this.panelPageIndicator, 0.8f, 47f, -47f));

        this.elementBonusLevel = this.elements.add(new MenuButtonYSlider(this.buttonBonusLevel, x + 0.1f, 170f, 0f));

        this.elementDeleteAll = this.elements.add(new MenuButtonXSlider(this.buttonDeleteAll, 0.6f, -110, 8f));
        this.elementPanelDeleteAll = this.elements.add(new MenuButtonYSlider(this.panelDeleteAll, 0.6f, -400f, 0f));
        this.elementPanelDeleteAll.deactivateWhenHidden = true;

        this.elementGameCenterPanel = this.elements.add(new MenuButtonYSlider(this.panelGameService, 0.6f, -600f, 0f));
        this.elementGameCenterPanel.deactivateWhenHidden = true;

        // Start hides the version label at once, and ShowWelcomeMenu and the direct level-select
        // path fade it in.
        this.elementVersion = this.elements.add(new TutorialFadeInElement(this.textVersion.gameObject, 0.5f, 0.5f, 0.5f, 1f));

        // The label fades from a fully transparent copy of its current colour to that colour, so
        // the colour set in the scene is where the fade ends.
        Color labelStartColor = this.textLevelSelectLabel.color;
        labelStartColor.a = 0f;
        this.elementLevelSelectLabel = this.elements.add(new TutorialFadeFromToElement(this.textLevelSelectLabel.gameObject, 0.5f, labelStartColor, this.textLevelSelectLabel.color));

        this.elementSelectLanguagePanel = this.elements.add(new TutorialScaleX(this.panelSelectLanguage, 0.5f));
        this.elementSelectLanguagePanel.deactivateWhenHidden = true;
        this.elementSelectLanguagePanelOverlay = this.elements.add(new TutorialFadeInElement(this.panelSelectLanguageOverlay, 0.2f, 0.5f, 0.5f));
        this.elementSelectLanguagePanelOverlay.deactivateWhenHidden = true;

        this.elementQuit= this.elements.add(new MenuButtonYSlider(this.buttonQuit, y + 0.09f, 150f, -80f));

        //der gamecenter button hat in Android keine funktion,
        //sonst wäre für beide hier noch eine position zu bestimmen
        //auf ios kann x=30, y=330 genommen werden
        //auf android x=-30, y=-430? 
        this.buttonGameCenter.SetActive(false);


        //for extra wide sreens
        if (MainCamera.IsExtraWide)
        {

            float mleft = MainCamera.UIMarginLeft;
            float mright = MainCamera.UIMarginRight;
            float mtop = MainCamera.UIMarginTop;
            float mbottom = MainCamera.UIMarginBottom;

            // The language button and the version text move left by the right margin plus 110, and
            // up by the bottom margin plus 60.
            float dleft = MainCamera.UIMarginRight + 110f;
            float dbottom = MainCamera.UIMarginBottom + 60;

            //sets base distances
            this.elementTeamBack.Distance -= mright;
            this.elementTeamTwitter.Distance -= mright;
            this.elementTeamFacebook.Distance -= mright;
            this.elementTeamHomepage.Distance -= mright;
            this.elementStatistics.Distance -= mright;
            this.elementDeleteAll.Distance -= mright;

            this.elementTeamValnerel.Distance += mbottom;
            this.elementPlay.Distance += mbottom;
            this.elementGameCenter.Distance += mbottom;
            this.elementSound.Distance += mbottom;
            this.elementQuit.Distance += mbottom;

            CSTransform.MoveX(this.elementSelectLanguageButton.go, -dleft);
            CSTransform.MoveY(this.elementSelectLanguageButton.go, dbottom);

            CSTransform.MoveX(this.textVersion.gameObject, -dleft);
            CSTransform.MoveY(this.textVersion.gameObject, dbottom);

            // Top-row buttons move down by the top margin.
            CSTransform.MoveY(this.elementTeamBack.go, -mtop);
            CSTransform.MoveY(this.elementStatistics.go, -mtop);
            CSTransform.MoveY(this.elementDeleteAll.go, -mtop);
        }
    }

    /// <summary>
    /// A tap during the logo or the intro slide skips it. The camera jumps to the bottom and
    /// becomes the reference, the welcome slide starts, and the music manager's suspend value is
    /// set to zero.
    /// </summary>
    public void OnPointerClick()
    {
        if (this.state == InternState.ShowTeamLogo ||
            this.state == InternState.SlideFromTopToBottom)
        {
            this.logoOverlay.SetActive(false);
            this.setCameraWithReference(0.5f, 0f, 0f);
            this.setState(InternState.SlideToWelcomeMenu);
            GameObject.FindObjectOfType<MusicManager>().suspend = 0.0f;
        }
    }

    /// <summary>
    /// Each call instantiates the click sound prefab, if one is assigned, creating a new instance
    /// every time.
    /// </summary>
    public void OnButtonClickSound()
    {
        if (this.sfxButtonClick)
        {
            GameObject.Instantiate(this.sfxButtonClick);
        }
    }

    public void PlayCameraMove()
    {
        if (this.sfxCameraMove)
        {
            GameObject.Instantiate(this.sfxCameraMove);
        }
    }

    /// <summary>
    /// Works only from the idle welcome menu, so a second tap during the slide cannot restart the
    /// transition.
    /// </summary>
    public void OnPlayClick()
    {
        Debug.Log("Playbutton: " + this.state.ToString());

        if (this.state != InternState.ShowWelcomeMenu)
        {
            return;
        }

        //play matrix nur im hauptmenü senden, wenn play gedrückt wird
        var playMatrix = GameObject.FindObjectOfType<PlayMatrix>();
        if (playMatrix)
        {
            playMatrix.TrySend();
        }

        this.setState(InternState.SlideToLevelSelect);
    }

    public void OnTeamValnerelClick()
    {
        if (this.state != InternState.ShowWelcomeMenu)
        {
            return;
        }

        this.setState(InternState.SlideToTeamValnerel);
    }

    /// <summary>
    /// These are separate if statements rather than else-if. Each setState moves to a Slide state
    /// that none of the later checks match, so a directly handled state acts only once per click.
    /// </summary>
    public void OnBackButtonClick()
    {
        if (this.state == InternState.ShowAboutTeamValnerel)
        {
            this.setState(InternState.SlideBackFromTeamValnerel);
        }

        if (this.state == InternState.ShowLevelSelect)
        {
            // The back action in level select is handed to the panel. In this class, leaving level
            // select goes through OnLevelSelectBack.
            this.panelLevelSelect.GetComponent<MenuLevelSelect>().OnBackClicked();
        }

        if (this.state == InternState.ShowGameService)
        {
            this.setState(InternState.SlideBackFromGameService);
        }

        //sprachauswahl schließen
        if (this.state == InternState.ShowLangSelect)
        {
            this.setState(InternState.SlideBackFromLangSelect);
        }
    }

    //klick context switch by: current MNENU STATE
    public void OnLanguageLabelClick()
    {
        if (this.state == InternState.ShowWelcomeMenu)
        {
            this.setState(InternState.SlideToLangSelect);
        }
    }

    /// <summary>
    /// Opens an external page in the system browser through Application.OpenURL; the same applies
    /// to the next two handlers.
    /// </summary>
    public void OnTeamValnerelFacebookClick()
    {
        Application.OpenURL("https://www.facebook.com/examplegamepage");
    }

    public void OnTeamValnerelTwitterClick()
    {
        Application.OpenURL("https://www.twitter.com/examplegamepage");
    }

    public void OnTeamValnerelHomepageClick()
    {
        Application.OpenURL("https://game-homepage.example");
    }

    public void OnQuitApplicationClick()
    {
        Application.Quit();
    }

    /// <summary>
    /// Callback for when the level-select panel has finished appearing, accepted from both the
    /// normal and the direct path. In this class it is the only way out of SlideToLevelSelect and
    /// SlideDirectlyToLevelSelect, because Update never ends those two states.
    /// </summary>
    public void OnLevelSelectVisible()
    {
        if (this.state != InternState.SlideToLevelSelect &&
            this.state != InternState.SlideDirectlyToLevelSelect)
        {
            return;
        }
        this.setState(InternState.ShowLevelSelect);
    }

    /// <summary>
    /// Ends SlideBackFromLevelSelect. Because setState checks the state being left, this transition
    /// also deactivates the level-select panel.
    /// </summary>
    public void OnLevelSelectHidden()
    {
        if (this.state != InternState.SlideBackFromLevelSelect)
        {
            return;
        }
        this.setState(InternState.ShowWelcomeMenu);
    }

    public void OnLevelSelectBack()
    {
        if (this.state != InternState.ShowLevelSelect)
        {
            return;
        }
        this.setState(InternState.SlideBackFromLevelSelect);
    }

    /// <summary>
    /// Refused unless level select is showing and the core allows play. The chosen level name and
    /// index are copied before the fade-out starts, so Update can start that level when the fade
    /// ends.
    /// </summary>
    public void OnLevelSelectedToPlay()
    {
        if (this.state != InternState.ShowLevelSelect)
        {
            return;
        }
        if (!this.core.allowPlayingTheGame())
        {
            return;
        }

        this.playLevel = this.panelLevelSelect.GetComponent<MenuLevelSelect>().PlayLevel;
        this.playLevelIndex = this.panelLevelSelect.GetComponent<MenuLevelSelect>().PlayLevelIndex;
        this.setState(InternState.SlideBackFromLevelSelectToStartLevel);
    }

    /// <summary>
    /// The overlay is shared by the language panel and the delete dialog. In language selection a
    /// tap closes the language panel; in any other state the tap counts as "No" on the delete
    /// dialog, and the overlay is hidden.
    /// </summary>
    public void OnOverlayPanelClick()
    {
        if (this.state == InternState.ShowLangSelect)
        {
            this.setState(InternState.SlideBackFromLangSelect);
        }
        else
        {
            this.elementPanelDeleteAll.go.GetComponent<MenuDeleteDialog>().OnDeleteAllNoClicked();
            elementSelectLanguagePanelOverlay.setVisible(false); //only save dln dialog shows overlay dialog panel from MenuComtrol
        }
    }

    /// <summary>
    /// Background lasso gestures are allowed only while the welcome menu is idle.
    /// </summary>
    public bool allowBackgroundLasso()
    {
        return this.state == InternState.ShowWelcomeMenu;
    }

    /// <summary>
    /// Builds one button per supported language under the panel's "Content" child. It runs on every
    /// SlideToLangSelect but returns early once Content has children, so buttons are created only
    /// once per scene load. It also returns if Content is not found.
    /// </summary>
    void fillLangButtons()
    {
        GameObject content = UtilEngine.searchChild(elementSelectLanguagePanel.getGameObject(), "Content");
        if (content == null || content.transform.childCount > 0)
        {
            return;
        }

        List<string> supportedLanguages = I18N.instance.GetSupportedLanguages();
        for (int i = 0; i < supportedLanguages.Count; i++)
        {            
            // Copied into a variable declared inside the loop, so each listener captures its own
            // language key.
            string langKey = supportedLanguages[i];
            GameObject go = GameObject.Instantiate(selectLanguageButtonPrefab);
            go.transform.SetParent(content.transform, false);

            go.GetComponentInChildren<Text>().text = I18N.instance.GetSupportedLanguageName(supportedLanguages[i]);            

            go.GetComponentInChildren<Button>().onClick.AddListener(() =>
            {
                onClickLangButton(langKey);
            });
        }
    }

    /// <summary>
    /// Stores the chosen language, refreshes the localization and reloads the active scene so every
    /// text is rebuilt. The menu then runs Start again, and it skips to level selection only if the
    /// core's last menu state is LEVEL_SELECT.
    /// </summary>
    void onClickLangButton(string langKey)
    {
        ValnerelI18N.instance.setUserPreferedLanguage(langKey);
        ValnerelI18N.Refresh();
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Runs the entry effects for s first, while this.state still holds the old state. It then runs
    /// the exit effects keyed on that old state, and finally records stateTime and switches state.
    /// </summary>
    void setState(InternState s)
    {
        if (s == InternState.SlideFromTopToBottom) {
            //nothing
        } else if (s == InternState.SlideToWelcomeMenu) {
            //nothing
        } else if (s == InternState.SlideBackFromLangSelect) {
            // Swiping on the level-select panel is turned off while the language panel is open and
            // turned back on here.
            this.panelLevelSelect.GetComponent<MenuLevelSelect>().DisableSwipe = false;
            elementSelectLanguagePanel.setVisible(false);
            elementSelectLanguagePanelOverlay.setVisible(false);
        } else if (s == InternState.SlideToLangSelect) {
            elementSelectLanguagePanel.setVisible(true);
            elementSelectLanguagePanelOverlay.setVisible(true);
            panelLevelSelect.GetComponent<MenuLevelSelect>().DisableSwipe = true;
            fillLangButtons();
            
        } else if (s == InternState.ShowWelcomeMenu) {

            // Connects automatically when the game service is not connected, no first try has been
            // flagged, and the service is not disabled in PlayerPrefs. On Android the static flag
            // limits this to once per process, while other platforms retry on every return to the
            // welcome menu.
            if (core.gameService.getConnectState() != ConnectState.Connected && firstGameCenterConnectionTryout == false && !PlayerPrefsConstants.getBool("GAMESERVICE_DISABLED", false))
            {
                if (Application.platform == RuntimePlatform.Android)
                {

                    firstGameCenterConnectionTryout = true;
                }
                core.gameService.connect();
            }

            this.logoOverlay.SetActive(false);
            this.elementVersion.setVisible(true);
            this.elementSelectLanguageButton.setVisible(true);

            // The current camera position becomes the reference, so SlideToTeamValnerel starts
            // from where the camera now rests.
            this.updateReferencePoint();
            // The rate prompt fires when STARTED is at least 100 and a multiple of 50. For
            // example, 100, 150 and 200 trigger it, while 120 and 99 do not.
            int startCount = PlayerPrefs.GetInt("STARTED", 0);
            if (startCount >= 100 && (startCount%50)==0)
            {
                RateUsLogic.instance.OnAwesomeEvent();
            }
        } else if (s == InternState.SlideToTeamValnerel) {
            this.elementPlay.setVisible(false);
            this.elementQuit.setVisible(false);
            this.elementTeamValnerel.setVisible(false);
            this.elementGameCenter.setVisible(false);
            this.elementSound.setVisible(false);
            this.elementLogo.setVisible(false);
            this.elementSelectLanguageButton.setVisible(false);
            // The credits start at the origin and scroll upward while the menu is in
            // ShowAboutTeamValnerel.
            this.aboutTeamValnerel.gameObject.SetActive(true);
            this.aboutTeamValnerel.anchoredPosition = new Vector2(0f, 0f);
            this.PlayCameraMove();
        } else if (s == InternState.ShowAboutTeamValnerel) {
            // Sends "OnGlobalFlyAway" to every object through UtilEngine as the credits view
            // opens.
            UtilEngine.BroadcastAll("OnGlobalFlyAway", null);
            this.elementTeamBack.setVisible(true);
            this.elementTeamFacebook.setVisible(true);
            this.elementTeamTwitter.setVisible(true);
            this.elementTeamHomepage.setVisible(true);
        } else if (s == InternState.SlideBackFromTeamValnerel) {
            this.elementTeamBack.setVisible(false);
            this.elementTeamFacebook.setVisible(false);
            this.elementTeamTwitter.setVisible(false);
            this.elementTeamHomepage.setVisible(false);
            this.elementPlay.setVisible(true);
            this.elementQuit.setVisible(true);
            this.elementTeamValnerel.setVisible(true);
            this.elementGameCenter.setVisible(true);
            this.elementSound.setVisible(true);
            this.elementLogo.setVisible(true);
            this.PlayCameraMove();
        } else if (s == InternState.SlideToLevelSelect) {
            
            // The panel is activated before show(false) so it can animate in. ShowLevelSelect is
            // reached only when the panel calls OnLevelSelectVisible.
            this.panelLevelSelect.SetActive(true);
            this.elementTeamBack.setVisible(true);
            this.elementStatistics.setVisible(true);
            this.elementBonusLevel.setVisible(true);
            this.elementSelectLanguageButton.setVisible(false);

            this.elementLogo.setVisible(false);
            this.elementPlay.setVisible(false);
            this.elementQuit.setVisible(false);
            this.elementTeamValnerel.setVisible(false);
            this.elementGameCenter.setVisible(false);
            this.elementSound.setVisible(false);
            this.panelLevelSelect.GetComponent<MenuLevelSelect>().show(false);
            this.PlayCameraMove();
        } else if (s == InternState.SlideBackFromLevelSelect) {
            this.elementTeamBack.setVisible(false);
            this.elementStatistics.setVisible(false);
            this.elementBonusLevel.setVisible(false);
            this.elementLogo.setVisible(true);
            this.elementPlay.setVisible(true);
            this.elementQuit.setVisible(true);
            this.elementTeamValnerel.setVisible(true);
            this.elementGameCenter.setVisible(true);
            this.elementSound.setVisible(true);
            this.PlayCameraMove();
        } else if (s == InternState.SlideBackFromLevelSelectToStartLevel) {
            // Turns on the overlay whose alpha Update raises from 0 to 1 before the level starts;
            // the side buttons and logo slide out at the same time.
            this.panelFadeOverlay.SetActive(true);
            this.elementTeamBack.setVisible(false);
            this.elementStatistics.setVisible(false);
            this.elementBonusLevel.setVisible(false);
            this.elementLogo.setVisible(false);
        } else if (s == InternState.SlideToPlayVeryFirstLevel) {
            // Hides every welcome element and turns on the overlay, so Update can fade to black
            // before starting level 1.
            this.panelFadeOverlay.SetActive(true);
            this.elementPlay.setVisible(false);
            this.elementQuit.setVisible(false);
            this.elementTeamValnerel.setVisible(false);
            this.elementGameCenter.setVisible(false);
            this.elementSound.setVisible(false);
            this.elementLogo.setVisible(false);
        } else if (s == InternState.SlideDirectlyToLevelSelectInit) {
            // Setup for the direct path. The camera is placed at the level-select position (y 0.5,
            // z 0.2) and stored as the reference, the logo is hidden at once, and the side buttons
            // slide in. The next Update moves straight on to SlideDirectlyToLevelSelect.
            this.panelFadeOverlay.SetActive(true); 
            //set color zero before first updateframe of LevelSelect
            this.panelFadeOverlay.GetComponent<Image>().color = new Color(0f, 0f, 0f, 1f);

            this.setCameraWithReference(0.5f, 0.5f, 0.2f);
            this.elementLogo.setVisibleNow(false, false);
            this.logoOverlay.SetActive(false);

            this.panelLevelSelect.SetActive(true);
            this.elementTeamBack.setVisible(true);
            this.elementStatistics.setVisible(true);
            this.elementBonusLevel.setVisible(true);
            this.elementSelectLanguageButton.setVisible(false);

            GameObject.FindObjectOfType<MusicManager>().suspend = 0.0f;

        } else if (s == InternState.SlideDirectlyToLevelSelect) {
            
            this.panelLevelSelect.GetComponent<MenuLevelSelect>().show(true);
            this.elementVersion.setVisible(true);
            this.elementSelectLanguageButton.setVisible(true);
        } else if (s == InternState.SlideToGameService) {
            this.elementPlay.setVisible(false);
            this.elementQuit.setVisible(false);
            this.elementTeamValnerel.setVisible(false);
            this.elementGameCenter.setVisible(false);
            this.elementSound.setVisible(false);
            this.elementLogo.setVisible(false);
            // The game-service panel is filled from the core and the world info before it slides
            // in.
            this.elementGameCenterPanel.go.GetComponent<MenuGameService>().show(this.core, this.worldInfo);
            this.elementGameCenterPanel.setVisible(true);
            this.elementTeamBack.setVisible(true);
            this.updateReferencePoint();
        } else if (s == InternState.SlideBackFromGameService) {
            this.elementPlay.setVisible(true);
            this.elementQuit.setVisible(true);
            this.elementTeamValnerel.setVisible(true);
            this.elementGameCenter.setVisible(true);
            this.elementSound.setVisible(true);
            this.elementLogo.setVisible(true);            
            this.elementGameCenterPanel.setVisible(false);
            this.elementTeamBack.setVisible(false);
        } else if (s == InternState.ShowGameService) {
            //nothing
        } else if (s == InternState.ShowTeamLogo) {
            //play Team Logo FX
            if (this.sfxTeamLogo)
            {                
                GameObject.Instantiate(this.sfxTeamLogo);
            }
        }
        

        // Exit effects, keyed on the state being left. Leaving the credits deactivates them,
        // leaving the intro slide (by timeout or by a tap) captures the camera as the reference,
        // and leaving the slide back from level select deactivates the level-select panel.
        if (this.state == InternState.SlideBackFromTeamValnerel) {
            this.aboutTeamValnerel.gameObject.SetActive(false);
        } else if (this.state == InternState.SlideFromTopToBottom) {
            this.updateReferencePoint();
        } else if (this.state == InternState.SlideBackFromLevelSelect) {
            this.panelLevelSelect.SetActive(false);
        }
        // stateTime is set to the current clock, so the new state's elapsed time starts at zero.
        this.stateTime = this.time;
        this.state = s;
    }

    /// <summary>
    /// Advances all elements and takes their clock, then runs the branch for the current state.
    /// Most branches compute complete as elapsed time divided by the phase length, clamped to 0..1,
    /// and switch state once it reaches 1. Escape handling runs after the state branch.
    /// </summary>
    void Update()
    {
        this.elements.update(1f);
        this.time = this.elements.time;
        if (this.state == InternState.ShowTeamLogo)
        {
            // The team logo stays for 0.9 seconds before the camera starts to descend.
            if ((this.time - this.stateTime) > 0.9f)
            {
                this.setState(InternState.SlideFromTopToBottom);
            }
        }
        else if (this.state == InternState.SlideFromTopToBottom)
        {
            // Over 1.5 s the camera's y eases from 1 to 0. For example, 0.75 s in, complete is
            // 0.5.
            float complete = Mathf.Clamp01(((this.time - this.stateTime) / 1.5f));
            this.setCameraY(1f - Interpolate.EaseInOutSine(0f, 1f, complete, 1f));
            if (complete >= 1f)
            {
                this.setState(InternState.SlideToWelcomeMenu);
            }
        }
        else if (this.state == InternState.SlideToWelcomeMenu)
        {
            float complete = Mathf.Clamp01(((this.time - this.stateTime) / 0.5f));
            // The welcome buttons are told to appear after 0.1 s and are re-told every frame until
            // the 0.5 s phase ends.
            if ((this.time - this.stateTime) > 0.1f)
            {
                this.elementPlay.setVisible(true);
                this.elementQuit.setVisible(true);
                this.elementTeamValnerel.setVisible(true);
                this.elementGameCenter.setVisible(true);
                this.elementSound.setVisible(true);
                this.elementLogo.setVisible(true);
            }
            if (complete >= 1f)
            {
                this.setState(InternState.ShowWelcomeMenu);
            }
        }
        else if (this.state == InternState.SlideToTeamValnerel)
        {
            // Over 0.6 s, z eases from 0 to 1, x from 0.5 to 0.25, and y from the reference y down
            // to 0. After the intro the reference y is 0, so y stays at 0.
            float complete = Mathf.Clamp01(((this.time - this.stateTime) / 0.6f));
            this.setCameraZ(Interpolate.EaseInOutQuad(0f, 1f, complete, 1f));
            this.setCameraX(0.5f - Interpolate.EaseInOutQuad(0f, 1f, complete, 1f) * 0.25f);
            this.setCameraY(this.cameraReferencePoint.y - Interpolate.EaseInOutQuad(0f, 1f, complete, 1f) * this.cameraReferencePoint.y);
            if (complete >= 1f)
            {
                this.setState(InternState.ShowAboutTeamValnerel);
            }
        }
        else if (this.state == InternState.ShowAboutTeamValnerel)
        {
            // The credits scroll up at 100 units per second for as long as this state lasts; after
            // 4 s their y is 400.
            float creditsScrollY = (this.time - this.stateTime) * 100;
            this.aboutTeamValnerel.anchoredPosition = new Vector2(0f, creditsScrollY);

        }

        else if (this.state == InternState.SlideToLangSelect)
        {
            // The language panel gets 0.6 s to open before ShowLangSelect; the animation itself is
            // run by the element list.
            float complete = Mathf.Clamp01(((this.time - this.stateTime) / 0.6f));
            if (complete >= 1f)
            {
                this.setState(InternState.ShowLangSelect);
            }
        }

        else if (this.state == InternState.SlideBackFromLangSelect)
        {
            float complete = Mathf.Clamp01(((this.time - this.stateTime) / 0.6f));
            if (complete >= 1f)
            {
                this.setState(InternState.ShowWelcomeMenu);
            }
        }

        else if (this.state == InternState.SlideBackFromTeamValnerel)
        {
            // Reverses SlideToTeamValnerel: z goes from 1 to 0, x from 0.25 to 0.5, and y from 0
            // back to the reference y. Meanwhile the credits slide up to 1000 units to the left
            // and keep their scrolled y.
            float complete = Mathf.Clamp01(((this.time - this.stateTime) / 0.6f));
            this.setCameraZ(1f - Interpolate.EaseInOutQuad(0f, 1f, complete, 1f));
            this.setCameraX(0.25f + Interpolate.EaseInOutQuad(0f, 1f, complete, 1f) * 0.25f);
            this.setCameraY(Interpolate.EaseInOutQuad(0f, 1f, complete, 1f) * this.cameraReferencePoint.y);
            float creditsSlideX = Interpolate.EaseInOutQuad(0f, 1f, complete, 1f) * 1000.0f;
            this.aboutTeamValnerel.anchoredPosition = new Vector2(-creditsSlideX, this.aboutTeamValnerel.anchoredPosition.y);
            if (complete >= 1f)
            {
                this.setState(InternState.ShowWelcomeMenu);
            }
        }
        else if (this.state == InternState.SlideToLevelSelect)
        {
            
            // There is no completion check here. The camera eases y to 0.5 and z to 0.2 over 0.45
            // s and then holds, until OnLevelSelectVisible ends the state.
            float complete = Mathf.Clamp01(((this.time - this.stateTime) / 0.45f));
            this.setCameraY(Interpolate.EaseInOutQuad(0f, 1f, complete, 1f) * 0.5f);
            this.setCameraZ(Interpolate.EaseInOutQuad(0f, 1f, complete, 1f) * 0.2f);
        }
        else if (this.state == InternState.SlideBackFromLevelSelect)
        {
            // Mirrors the slide in, bringing y from 0.5 to 0 and z from 0.2 to 0;
            // OnLevelSelectHidden ends the state.
            float complete = Mathf.Clamp01(((this.time - this.stateTime) / 0.45f));
            this.setCameraY(0.5f - (Interpolate.EaseInOutQuad(0f, 1f, complete, 1f) * 0.5f));
            this.setCameraZ(0.2f - (Interpolate.EaseInOutQuad(0f, 1f, complete, 1f) * 0.2f));
        }
        else if (this.state == InternState.SlideBackFromLevelSelectToStartLevel)
        {
            // Over 1 s, z rises from 0.2 to 1.0, y from 0.5 to 0.7, and the overlay alpha from 0
            // to 1. At the end LEVEL_SELECT is recorded so a return skips the intro, and the
            // chosen level starts as index + 1 (index 0 gives 1). Done then stops any repeat.
            float complete = Mathf.Clamp01(((this.time - this.stateTime) / 1f));
            this.setCameraZ(0.2f + Interpolate.EaseInOutSine(0f, 1f, complete, 1f) *0.8f);
            this.setCameraY(0.5f + Interpolate.EaseInSine(0f, 1f, complete, 1f) *0.2f);
            float fadeColor = Interpolate.EaseInSine(0f, 1f, complete, 1f);
            this.panelFadeOverlay.GetComponent<Image>().color = new Color(0f, 0f, 0f, fadeColor);
            if (complete >= 1f)
            {
                this.core.lastMenuState = LEVEL_SELECT;
                this.core.startLevel(1, this.playLevelIndex + 1, true);
                this.setState(InternState.Done);
            }
        }
        else if (this.state == InternState.SlideToPlayVeryFirstLevel)
        {
            // The same kind of fade, over 0.6 s from the welcome camera position, and it always
            // starts level 1.
            float complete = Mathf.Clamp01(((this.time - this.stateTime) / 0.6f));
            this.setCameraZ(Interpolate.EaseInOutSine(0f, 1f, complete, 1f) * 1f);
            this.setCameraY(Interpolate.EaseOutSine(0f, 1f, complete, 1f) * 0.3f);
            float fadeColor = Interpolate.EaseInSine(0f, 1f, complete, 1f);
            this.panelFadeOverlay.GetComponent<Image>().color = new Color(0f, 0f, 0f, fadeColor);
            if (complete >= 1f)
            {
                this.core.lastMenuState = LEVEL_SELECT;
                this.core.startLevel(1, 1, true);
                this.setState(InternState.Done);
            }
        }
        else if (this.state == InternState.SlideDirectlyToLevelSelectInit)
        {
            // A one-frame state that makes the fade-in timing start on this frame, after the init
            // frame has run.
            setState(InternState.SlideDirectlyToLevelSelect);
        }
        else if (this.state == InternState.SlideDirectlyToLevelSelect)
        {
            
            // Over 0.6 s, z eases from 1.0 down to 0.2 while the overlay alpha falls linearly from
            // 1 to 0. At 0.3 s, for example, the alpha is 0.5. The black overlay hides the
            // camera's jump from the init position.
            float complete = Mathf.Clamp01(((this.time - this.stateTime) / 0.6f));            
            this.setCameraZ(1.0f - Interpolate.EaseInOutSine(0f, 1f, complete, 1f) * 0.8f);
            this.panelFadeOverlay.GetComponent<Image>().color = new Color(0f, 0f, 0f, 1-complete);
            this.elementSelectLanguageButton.setVisible(false);
        }

        else if (this.state == InternState.SlideToGameService)
        {
            // The game-service panel gets 0.4 s to slide in, and 0.4 s to slide out in the branch
            // below.
            float complete = Mathf.Clamp01(((this.time - this.stateTime) / 0.4f));
            if (complete >= 1f)
            {
                this.setState(InternState.ShowGameService);
            }
        }
        else if (this.state == InternState.SlideBackFromGameService)
        {
            float complete = Mathf.Clamp01(((this.time - this.stateTime) / 0.4f));
            if (complete >= 1f)
            {
                this.setState(InternState.ShowWelcomeMenu);
            }
        }


        // On Escape, an open or opening delete dialog takes priority: it is closed together with
        // the overlay, and nothing else happens. Otherwise, Escape skips the intro, goes back from
        // a shown sub-view, or quits from the welcome menu; every other state ignores it.
        if (Input.GetKeyDown(KeyCode.Escape) == true)
        {
            if (this.elementPanelDeleteAll.getVisibleState() == TutorialElementState.Visible ||
                this.elementPanelDeleteAll.getVisibleState() == TutorialElementState.SlideIn)
            {
                //hide save dln dialog panel, if shown
                this.elementPanelDeleteAll.setVisible(false);
                this.elementSelectLanguagePanelOverlay.setVisible(false);
                return;
            }

            switch (this.state)
            {
                case InternState.ShowTeamLogo:
                case InternState.SlideFromTopToBottom:
                    this.OnPointerClick();
                    break;

                case InternState.ShowAboutTeamValnerel:
                case InternState.ShowLevelSelect:
                case InternState.ShowGameService:
                    this.OnBackButtonClick();
                    break;

                case InternState.ShowWelcomeMenu:
                    Application.Quit();
                    break;
            }
        }
    }

    /// <summary>
    /// The game-service view opens only from the idle welcome menu.
    /// </summary>
    public void OnGameServiceOpenClick()
    {
        if (this.state == InternState.ShowWelcomeMenu)
        {
            this.setState(MenuControl.InternState.SlideToGameService);
        }
    }

    public void OnTutorialElementChange(TutorialElement element)
    {
    }

    /// <summary>
    /// The panel is activated before show so its dialog component can run, and this menu is passed
    /// to it. The overlay is shown so that taps outside the dialog reach OnOverlayPanelClick.
    /// </summary>
    public void OnShowDeleteAllDialog()
    {
        this.elementPanelDeleteAll.go.SetActive(true);
        this.elementPanelDeleteAll.go.GetComponent<MenuDeleteDialog>().show(this);
        this.elementSelectLanguagePanelOverlay.setVisible(true);
    }

    /// <summary>
    /// Discards and saves the savegames, resets achievements and clears all PlayerPrefs, including
    /// STARTED and the game-service disabled flag. It then sets LEVEL_SELECT and reloads the scene,
    /// so the menu comes back straight into level selection.
    /// </summary>
    public void killSavegames()
    {
        Debug.Log("RESET ALL SAVEGAMES");
        SaveGame.getCurrent().discardAllSavegames();
        SaveGame.getCurrent().save();
        this.core.gameService.resetAllAchievements();
        PlayerPrefs.DeleteAll();
        this.core.lastMenuState = LEVEL_SELECT;
        SceneManager.LoadScene(SceneManager.GetActiveScene().name, LoadSceneMode.Single);
    }

    /// <summary>
    /// Takes a snapshot of the current, unclamped camera position as the reference.
    /// </summary>
    void updateReferencePoint()
    {
        this.cameraReferencePoint = this.cameraPosition;
    }

    /// <summary>
    /// Used when the camera should jump rather than slide, so the jump target also becomes the
    /// reference.
    /// </summary>
    public void setCameraWithReference(float x, float y, float z)
    {
        this.setCamera(x, y, z);
        this.cameraReferencePoint = this.cameraPosition;
    }

    /// <summary>
    /// The raw values are stored, while the camera axes get them clamped to 0..1. For example, x =
    /// 1.2 is stored as 1.2 but drives the camera at 1.
    /// </summary>
    public void setCamera(float x, float y, float z)
    {
        this.cameraPosition.Set(x, y, z);
        this.camera.xAxis = Mathf.Clamp01(x);
        this.camera.yAxis = Mathf.Clamp01(y);
        this.camera.zAxis = Mathf.Clamp01(z);
    }

    /// <summary>
    /// Single-axis form of setCamera; the next two methods do the same for y and z, and none of
    /// them touches the reference point.
    /// </summary>
    public void setCameraX(float x)
    {
        this.cameraPosition.x = x;
        this.camera.xAxis = Mathf.Clamp01(x);
    }

    void setCameraY(float y)
    {
        this.cameraPosition.y = y;
        this.camera.yAxis = Mathf.Clamp01(y);
    }

    void setCameraZ(float z)
    {
        this.cameraPosition.z = z;
        this.camera.zAxis = Mathf.Clamp01(z);
    }
}
