// Menu3D, the main menu scene: the objects, components and inspector fields that the menu's scripts look up or bind
// (MenuControl and its panels, level select with its prefabs, dialogs, music, touch input), with blank placeholder art.
// Buttons call the public methods an inspector would wire to them. GameCore comes from the first scene.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds the menu scene entirely in code. Every object a script reads is created and then assigned
/// to the matching public field, so each field points at an object made here.
/// </summary>
public static class MenuScene
{
    /// <summary>
    /// Name under which Scenes.Register hands Build to the host.
    /// </summary>
    public const string Name = "Menu3D";

    public static void Build()
    {
        // Tagged MainCamera so Unity's Camera.main lookup returns this camera.
        var camera = new GameObject("Main Camera", typeof(Camera));
        camera.tag = "MainCamera";
        new GameObject("TouchDetection", typeof(TouchDetection));
        new GameObject("PlayMatrix", typeof(PlayMatrix));

        // Prefabs live under an inactive holder: copies come out active, the originals never run.
        Transform prefabs = new GameObject("Prefabs").transform;
        prefabs.gameObject.SetActive(false);

        // One SoundEffectOneShot object under the inactive holder is shared as the team-logo,
        // camera-move and button-click sound.
        GameObject sfx = new GameObject("SfxButton", typeof(AudioSource), typeof(SoundEffectOneShot));
        sfx.transform.SetParent(prefabs);

        // The music prefab is built only when Resources.Load finds nothing under this name. Its
        // holder is inactive, so the child never runs, and DontDestroyOnLoad keeps the holder past
        // later scene loads.
        if (Resources.Load("MusicManagerPref") == null)
        {
            Transform assets = new GameObject("Resources").transform;
            assets.gameObject.SetActive(false);
            UnityEngine.Object.DontDestroyOnLoad(assets.gameObject);
            GameObject musicPref = new GameObject("MusicManagerPref", typeof(AudioSource));
            musicPref.transform.SetParent(assets);
            Host.RegisterResource("MusicManagerPref", musicPref);
        }
        var collection = new MusicCollection();
        // 44100 * 60 = 2,646,000 samples per channel at 44100 Hz gives a silent 60-second stereo
        // clip that is created in memory rather than streamed.
        collection.Menu3D = AudioClip.Create("Menu3D", 44100 * 60, 2, 44100, false);
        var selected = new SelectedMusicCollection();
        selected.selectionCollection = collection;
        // The manager reaches the clip through two levels: SelectedMusicCollection wraps
        // MusicCollection, which holds the Menu3D clip.
        var music = new GameObject("MusicManager").AddComponent<MusicManager>();
        music.selectedMusic = selected;
        music.suspend = 3f;

        // Three ravens, Raven1 to Raven3, step 250 right and 40 up. The positions are (-300, 200),
        // (-50, 240) and (200, 280).
        for (int i = 0; i < 3; i++)
        {
            var raven = new GameObject("Raven" + (i + 1), typeof(SpriteRenderer), typeof(Animator), typeof(MenuRaven));
            raven.transform.position = new Vector3(-300 + i * 250, 200 + i * 40, 0);
        }

        // Root canvas. A null parent makes UI skip SetParent, and the canvas is then sized to the
        // screen dimensions at build time.
        Transform main = UI("Main", null, typeof(Canvas)).transform;
        ((RectTransform)main).sizeDelta = new Vector2(Screen.width, Screen.height);
        // MenuControl and both camera scripts sit on a separate "Menu" object, not on the canvas.
        // The camera's debug line is still a Text under Main.
        var menuObject = new GameObject("Menu");
        var menu = menuObject.AddComponent<MenuControl>();
        menuObject.AddComponent<MenuCamera3D>().debugLine = UI("DebugLine", main, typeof(Text)).GetComponent<Text>();
        menuObject.AddComponent<MenuCameraLasso>();

        menu.sfxTeamLogo = sfx;
        menu.sfxCameraMove = sfx;
        menu.sfxButtonClick = sfx;
        menu.textVersion = UI("Version", main, typeof(Text)).GetComponent<Text>();
        menu.imageLogo = UI("Logo", main, typeof(Image));
        // LogoOverlay passes only OnPointerClick, so clicking it plays no button sound.
        menu.logoOverlay = Button("LogoOverlay", main, menu.OnPointerClick).gameObject;
        // Button adds listeners in argument order, so a click runs the handler first and
        // OnButtonClickSound second. Quit and the three team link buttons pass no sound listener.
        menu.buttonPlay = Button("ButtonPlay", main, menu.OnPlayClick, menu.OnButtonClickSound).gameObject;
        menu.buttonTeamValnerel = Button("ButtonTeam", main, menu.OnTeamValnerelClick, menu.OnButtonClickSound).gameObject;
        menu.buttonGameCenter = Button("ButtonGameCenter", main, menu.OnGameServiceOpenClick, menu.OnButtonClickSound).gameObject;
        menu.buttonGameCenter.AddComponent<AdjustGCIcon>();
        // MenuControl switches the game-center button off; the connect icon opens the game-service panel instead.
        var connectIcon = Button("ButtonGameService", main, menu.OnGameServiceOpenClick, menu.OnButtonClickSound).gameObject.AddComponent<GameCenterConnectIcon>();
        // Disconnect shows the same white at 30% alpha.
        connectIcon.connectColor = Color.white;
        connectIcon.disconnectColor = new Color(1, 1, 1, 0.3f);
        menu.buttonQuit = Button("ButtonQuit", main, menu.OnQuitApplicationClick).gameObject;
        menu.buttonSound = SoundToggle(main);
        menu.buttonSelectLanguage = Button("ButtonLanguage", main, menu.OnLanguageLabelClick, menu.OnButtonClickSound).gameObject;

        // Credits gets only a RectTransform. MenuControl receives it as a RectTransform rather
        // than a GameObject.
        var credits = (RectTransform)UI("Credits", main).transform;
        menu.aboutTeamValnerel = credits;
        menu.buttonTeamBack = Button("ButtonBack", main, menu.OnBackButtonClick, menu.OnButtonClickSound).gameObject;
        menu.buttonTeamFacebook = Button("ButtonFacebook", main, menu.OnTeamValnerelFacebookClick).gameObject;
        menu.buttonTeamTwitter = Button("ButtonTwitter", main, menu.OnTeamValnerelTwitterClick).gameObject;
        menu.buttonTeamHomepage = Button("ButtonHomepage", main, menu.OnTeamValnerelHomepageClick).gameObject;

        // Level select: pages of level buttons, page dots, the bonus level button and the statistics side.
        var panel = UI("LevelSelect", main);
        ((RectTransform)panel.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        // MenuLevelSelect and MenuLevelSelectImages sit together on the LevelSelect panel. The
        // panel is sized to the screen like Main.
        var levelSelect = panel.AddComponent<MenuLevelSelect>();
        panel.AddComponent<MenuLevelSelectImages>();
        // All three level-select prefabs are built under the inactive holder, so only the copies
        // MenuLevelSelect makes become active.
        levelSelect.prefabLevelButton = LevelButtonPrefab(prefabs);
        levelSelect.prefabLevelGroup = UI("LevelGroup", prefabs, typeof(Image));
        // The page dot is 30 x 30 and has a child image named "full".
        levelSelect.prefabLevelIndicator = UI("PageDot", prefabs, typeof(Image));
        ((RectTransform)levelSelect.prefabLevelIndicator.transform).sizeDelta = new Vector2(30, 30);
        UI("full", levelSelect.prefabLevelIndicator.transform, typeof(Image));
        menu.panelLevelSelect = panel;
        menu.panelPageIndicator = UI("PageIndicator", main);
        menu.panelStatisticLegend = UI("StatisticLegend", main);
        foreach (ValnerelI18N.Keys key in new[] { ValnerelI18N.Keys.legend_attempts, ValnerelI18N.Keys.legend_gems, ValnerelI18N.Keys.legend_score, ValnerelI18N.Keys.legend_time })
            UI(key.ToString(), menu.panelStatisticLegend.transform, typeof(Text), typeof(TextI18N)).GetComponent<TextI18N>().textKey = key;
        // The statistics button calls the level select's handler, not MenuControl's.
        menu.buttonStatistics = Button("ButtonStatistics", main, levelSelect.OnStatisticsClicked, menu.OnButtonClickSound).gameObject;
        menu.buttonDeleteAll = Button("ButtonDeleteAll", main, menu.OnShowDeleteAllDialog, menu.OnButtonClickSound).gameObject;
        // Built through UI rather than Button, so the bonus button has an Image and a Button but
        // no onClick listener. Its Star and StarFill children follow.
        var bonus = UI("ButtonBonusLevel", main, typeof(Image), typeof(Button), typeof(MenuBonusLevelButton));
        UI("Star", bonus.transform, typeof(Image));
        UI("StarFill", bonus.transform, typeof(Image));
        menu.buttonBonusLevel = bonus;
        levelSelect.bonusLevelButton = bonus.GetComponent<MenuBonusLevelButton>();
        menu.textLevelSelectLabel = UI("LevelSelectLabel", main, typeof(Text)).GetComponent<Text>();

        // Dialogs and panels that slide in over the menu; hidden until then (the language panel folded to width 0).
        var delete = UI("DeleteAllPanel", main, typeof(MenuDeleteDialog));
        var dialog = delete.GetComponent<MenuDeleteDialog>();
        var yes = Button("Yes", delete.transform).gameObject;
        UI("Text", yes.transform, typeof(Text));
        // Yes gets no onClick listener. Its pointer-down and pointer-up handlers go into
        // Program.PointerHandlers, so only a press with a separate release reaches the dialog.
        Program.PointerHandlers[yes] = (dialog.OnPointerDownOnYesDown, dialog.OnPointerDownOnYesUp);
        UI("Text", Button("No", delete.transform, dialog.OnDeleteAllNoClicked).transform, typeof(Text));
        UI("Text", delete.transform, typeof(Text));
        // Hidden only after all its children exist, so they are created inside an inactive parent.
        delete.SetActive(false);
        menu.panelDeleteAll = delete;

        var service = UI("GameServicePanel", main, typeof(MenuGameService));
        var gs = service.GetComponent<MenuGameService>();
        gs.catchCountValue = UI("CatchCount", service.transform, typeof(Text)).GetComponent<Text>();
        gs.achievementValue = UI("Achievements", service.transform, typeof(Text)).GetComponent<Text>();
        gs.useLabel = UI("UseLabel", service.transform, typeof(Text)).GetComponent<Text>();
        gs.connectState = UI("ConnectState", service.transform, typeof(Text)).GetComponent<Text>();
        gs.connectCheckbox = UI("ConnectToggle", service.transform, typeof(Toggle)).GetComponent<Toggle>();
        // The toggle's value is written straight into the panel's BoolGameServiceEnabled on every
        // change. The SendDataToggle below does the same with BoolSendGameplayData and is held by
        // no field.
        gs.connectCheckbox.onValueChanged.AddListener(on => gs.BoolGameServiceEnabled = on);
        UI("SendDataToggle", service.transform, typeof(Toggle)).GetComponent<Toggle>().onValueChanged.AddListener(on => gs.BoolSendGameplayData = on);
        Button("ButtonAchievements", service.transform, gs.OnGameServiceOpenAchievements);
        Button("ButtonHighscore", service.transform, gs.OnGameServiceOpenHighscore);
        Button("ButtonCatchcount", service.transform, gs.OnGameServiceOpenCatchcount);
        // Its buttons and toggles are wired before the panel is hidden.
        service.SetActive(false);
        menu.panelGameService = service;

        // Full-screen overlay button that MenuControl receives as the language overlay. Clicking
        // it calls OnOverlayPanelClick.
        menu.panelSelectLanguageOverlay = Button("LanguageOverlay", main, menu.OnOverlayPanelClick).gameObject;
        var language = UI("LanguagePanel", main, typeof(Image));
        // Nested Scroll and Content objects inside the language panel.
        UI("Content", UI("Scroll", language.transform).transform);
        language.transform.localScale = new Vector3(0, 1, 1);
        menu.panelSelectLanguage = language;
        // Language button prefab with a Label child, kept under the inactive holder.
        var languageButton = Button("LanguageButton", prefabs);
        UI("Label", languageButton.transform, typeof(Text));
        menu.selectLanguageButtonPrefab = languageButton.gameObject;

        // The CheatArea component exists only after its button is made, so its OnToggleTestmode
        // listener is added afterwards instead of through Button's arguments.
        var cheat = Button("CheatArea", main).gameObject.AddComponent<CheatArea>();
        cheat.GetComponent<Button>().onClick.AddListener(cheat.OnToggleTestmode);
        UI("TesterOnly", main, typeof(Text), typeof(OnlyShowForTester));

        // Created last, so it is Main's last child, and Unity UI draws later siblings on top of
        // earlier ones. The black fade therefore covers everything built before it.
        var fade = UI("FadeOverlay", main, typeof(Image));
        fade.GetComponent<Image>().color = Color.black;
        menu.panelFadeOverlay = fade;
    }

    // The sound button cycles On, Off, Bgm and Sfx; its label shows the toggle's state.
    public static GameObject SoundToggle(Transform parent)
    {
        // The Image also serves as SwitchMusic's buttonImage, and the child Label is
        // UIToggleButton's text element.
        var toggle = UI("ButtonSound", parent, typeof(Image), typeof(Button), typeof(UIToggleButton), typeof(SwitchMusic));
        toggle.GetComponent<UIToggleButton>().textElement = UI("Label", toggle.transform, typeof(Text)).GetComponent<Text>();
        toggle.GetComponent<SwitchMusic>().buttonImage = toggle.GetComponent<Image>();
        // Each click calls UIToggleButton.toggle. The listener is added here, after the component
        // exists, rather than through Button.
        toggle.GetComponent<Button>().onClick.AddListener(toggle.GetComponent<UIToggleButton>().toggle);
        return toggle;
    }

    // A level button: the front ("Short") and the statistics back ("Long"), with the children MenuLevelButton fills.
    static GameObject LevelButtonPrefab(Transform prefabs)
    {
        // 180 x 140 container whose front and back are both Buttons with no listeners.
        var button = UI("LevelButton", prefabs, typeof(MenuLevelButton));
        ((RectTransform)button.transform).sizeDelta = new Vector2(180, 140);
        Transform front = Button("Short", button.transform).transform;
        UI("Number", front, typeof(Text));
        // Lock and Percent start hidden.
        UI("Lock", front, typeof(Image)).SetActive(false);
        UI("Percent", front, typeof(Text)).SetActive(false);
        // Star1 to Star3, each with a Fill image and each hidden.
        for (int i = 1; i <= 3; i++)
        {
            var star = UI("Star" + i, front, typeof(Image));
            UI("Fill", star.transform, typeof(Image));
            star.SetActive(false);
        }
        UI("levelImage", front, typeof(Image));
        // The back face shows rows named percent, bonus, deaths, score and time, each with a
        // "value" Text. The whole back starts hidden, so only the front shows.
        Transform back = Button("Long", button.transform).transform;
        UI("Number", back, typeof(Text));
        foreach (string row in new[] { "percent", "bonus", "deaths", "score", "time" })
            UI("value", UI(row, back).transform, typeof(Text));
        back.gameObject.SetActive(false);
        return button;
    }

    public static GameObject UI(string name, Transform parent, params Type[] components)
    {
        // RectTransform is listed first, so the GameObject is created with a RectTransform instead
        // of a plain Transform.
        var types = new List<Type> { typeof(RectTransform) };
        types.AddRange(components);
        var go = new GameObject(name, types.ToArray());
        // With worldPositionStays false the child keeps its local position, rotation and scale. A
        // null parent leaves the object at the scene root.
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// Zero actions is allowed and gives a button with no listeners. Null entries are skipped.
    /// </summary>
    public static Button Button(string name, Transform parent, params UnityAction[] onClick)
    {
        var button = UI(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
        foreach (UnityAction call in onClick)
            if (call != null) button.onClick.AddListener(call);
        return button;
    }
}
