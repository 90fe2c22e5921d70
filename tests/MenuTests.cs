/*
 * Drives the menu scene with simulated frames, mouse input and button clicks, then checks what is
 * on screen: the intro logo and its timing, the credits, level-select contents built from a save,
 * page swipes, level starts, the return from a level, and the debug boot scene's resolution
 * choice. All but the debug-boot test start with BootToMenu, which registers the scenes and loads
 * the first one. Most checks come after a fixed Run wait, so each wait has to outlast the menu
 * animation it covers. Where MakeSave is used it runs before BootToMenu, so the sessions exist
 * when the menu is built.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The main menu on the example's Menu3D scene, booted through the first scene as the program does.
public class MenuTests : World
{
    /// <summary>
    /// One step at 60 frames a second, used by the input helpers.
    /// </summary>
    const float Frame = 1 / 60f;

    static MenuControl BootToMenu()
    {
        // Scenes have to be registered before Host can load the first one.
        Scenes.Register();
        Host.LoadScene(Scenes.First);
        Run(0.1f);
        // 0.1 s is enough for the first scene to hand over to Menu3D; failing here stops a test
        // before it touches a menu that is not there.
        Assert.Equal("Menu3D", SceneManager.GetActiveScene().name);
        return Object.FindObjectOfType<MenuControl>();
    }

    /// <summary>
    /// Looked up by name on every use, so after a scene load it returns whichever GameCore object
    /// exists at that moment.
    /// </summary>
    static GameCore Core { get { return GameObject.Find("GameCore").GetComponent<GameCore>(); } }

    static void Swipe(float fromX, float toX)
    {
        // Eleven mouse-down samples at y 360, one frame each, move evenly from fromX to toX;
        // Swipe(900, 300) steps left by 60 px: 900, 840, …, 300.
        for (int i = 0; i <= 10; i++)
        {
            Host.SetMouse(new Vector3(fromX + (toX - fromX) * i / 10f, 360, 0), true);
            Host.Frame(Frame);
        }
        // Release at the end point, so the gesture ends where the last drag sample was.
        Host.SetMouse(new Vector3(toX, 360, 0), false);
        Host.Frame(Frame);
    }

    // A touch on a level button: the button's click and the tap TouchDetection sees arrive together.
    static void TapLevel(int page, int index)
    {
        Host.SetMouse(new Vector3(640, 360, 0), true);
        Host.Frame(Frame);
        // The click is raised between press and release, inside the same touch; the Button sits on
        // the "Short" child, the same path Front reads from.
        LevelButton(page, index).transform.Find("Short").GetComponent<Button>().onClick.Invoke();
        Host.SetMouse(new Vector3(640, 360, 0), false);
        Host.Frame(Frame);
    }

    static GameObject LevelButton(int page, int index)
    {
        // LevelSelect's children are the pages, and each page's children are its level buttons,
        // both counted from zero.
        return GameObject.Find("LevelSelect").transform.GetChild(page).GetChild(index).gameObject;
    }

    /// <summary>
    /// Always on page 0, the page the menu opens on.
    /// </summary>
    static GameObject Front(int index, string child) { return LevelButton(0, index).transform.Find("Short/" + child).gameObject; }

    static void Session(string level, string endReason, int bonus, float dieX)
    {
        LevelSession s = SaveGame.getCurrent().createSession(level);
        s.endReason = endReason;
        s.collectedBonus = bonus;
        // With 12 bonuses and a finish line at 1000, the collected count and the death x turn into
        // fractions: 6 of 12 is half, and 400 of 1000 is 40 %.
        s.bonusCount = 12;
        s.finishLinePosition = 1000;
        s.diePositionX = dieX;
    }

    // Levels 1 and 2 finished (all and half the bonus), level 3 died at 40 %, the rest never played.
    void MakeSave()
    {
        // Loads the current save first, so save() writes the stored state back with the three
        // sessions added.
        SaveGame.getCurrent().load();
        Session("Stage_1_1", "FINISHED", 12, 0);
        Session("Stage_1_2", "FINISHED", 6, 0);
        Session("Stage_1_3", "DIED", 0, 400);
        SaveGame.getCurrent().save();
    }

    [Fact]
    public void IntroEndsOnTheWelcomeScreen_CreditsAndBack()
    {
        MenuControl menu = BootToMenu();
        // At 1.1 s the logo still covers the menu and the background lasso is blocked; by 3.6 s
        // both have changed.
        Run(1f);
        Assert.NotNull(GameObject.Find("LogoOverlay"));
        Assert.False(menu.allowBackgroundLasso());
        Run(2.5f);
        Assert.Null(GameObject.Find("LogoOverlay"));
        Assert.True(menu.allowBackgroundLasso());

        Click("ButtonTeam");
        Run(2.5f);
        Assert.NotNull(GameObject.Find("Credits"));
        // After the 2.5 s credits animation, Raven1 has to be above y 200.
        Assert.True(GameObject.Find("Raven1").transform.position.y > 200);
        Click("ButtonFacebook");
        // Host.OpenedUrls records every link the button opens, so no browser is involved.
        Assert.Contains("https://www.facebook.com/examplegamepage", Host.OpenedUrls);
        Click("ButtonBack");
        Run(1f);
        Assert.Null(GameObject.Find("Credits"));
        Assert.True(menu.allowBackgroundLasso());
    }

    [Fact]
    public void TapOrEscapeSkipsTheIntroAndStartsTheMusic_EscapeOnWelcomeQuits()
    {
        MenuControl menu = BootToMenu();
        Run(0.3f);
        AudioSource music = GameObject.Find("BackgroundMusic").GetComponent<AudioSource>();
        // At 0.4 s the intro has not started the music yet.
        Assert.False(music.isPlaying);
        Click("LogoOverlay");
        Run(0.7f);
        Assert.True(menu.allowBackgroundLasso());
        Assert.True(music.isPlaying);

        // Loading Menu3D again replays the intro, and the MenuControl from the unloaded scene must
        // be looked up again.
        SceneManager.LoadScene("Menu3D");
        Run(0.3f);
        menu = Object.FindObjectOfType<MenuControl>();
        Host.PressKey(KeyCode.Escape);
        Run(0.7f);
        Assert.True(menu.allowBackgroundLasso());
        // The first Escape only skips the intro; only the second, on the welcome screen, asks to
        // quit.
        Assert.False(Host.QuitRequested);
        Host.PressKey(KeyCode.Escape);
        Run(0.1f);
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void LevelSelectShowsTheSave_LocksPercentStars_SwipeTurnsThePage()
    {
        MakeSave();
        BootToMenu();
        // 3.5 s outlasts the intro, so ButtonPlay can be clicked.
        Run(3.5f);
        Click("ButtonPlay");
        Run(1.2f);

        for (int star = 1; star <= 3; star++)
            Assert.Equal(1f, Front(0, "Star" + star + "/Fill").GetComponent<Image>().fillAmount);
        // Level 2 has 6 of 12 bonuses, and its second star reads 0.5.
        Assert.Equal(0.5f, Front(1, "Star2/Fill").GetComponent<Image>().fillAmount);
        Assert.Equal("40%", Front(2, "Percent").GetComponent<Text>().text);
        // The fourth level has never been played, so it shows the new-level text and is unlocked;
        // the fifth stays locked.
        Assert.Equal(ValnerelI18N.instance.getTranslated(ValnerelI18N.Keys.menu_new_level), Front(3, "Percent").GetComponent<Text>().text);
        Assert.False(Front(3, "Lock").activeSelf);
        Assert.True(Front(4, "Lock").activeSelf);

        // A right-to-left drag turns to page index 1, and that page's container must settle at x
        // 0.
        Swipe(900, 300);
        Run(1.5f);
        Assert.Equal(1, Core.lastLevelGroupIndex);
        Assert.Equal(0f, ((RectTransform)LevelButton(1, 0).transform.parent).anchoredPosition.x, 0);
    }

    [Fact]
    public void OnlyAnOpenLevelStarts_ALockedOneShakes()
    {
        MakeSave();
        BootToMenu();
        Run(3.5f);
        Click("ButtonPlay");
        Run(1.2f);

        TapLevel(0, 4);
        Run(1.5f);
        // Index 4 is locked: it gets a shake component and the scene stays Menu3D.
        Assert.NotNull(LevelButton(0, 4).GetComponent<MenuLevelButtonShake>());
        Assert.Equal("Menu3D", SceneManager.GetActiveScene().name);

        TapLevel(0, 3);
        Run(1.5f);
        // Index 3 on page 0 is stored as level 4, and the menu state is saved so the menu comes
        // back to level select.
        Assert.Equal(4, Core.lastPlayedLevel);
        Assert.Equal(MenuControl.LEVEL_SELECT, Core.lastMenuState);
    }

    [Fact]
    public void AfterALevelTheMenuOpensOnLevelSelectAtTheLastPage()
    {
        BootToMenu();
        // Both values are written on GameCore before Menu3D reloads, and the checks below expect
        // the new menu to read them.
        Core.lastMenuState = MenuControl.LEVEL_SELECT;
        Core.lastLevelGroupIndex = 2;
        SceneManager.LoadScene("Menu3D");
        Run(1.5f);

        Assert.Null(GameObject.Find("LogoOverlay"));
        Assert.NotNull(GameObject.Find("LevelSelect"));
        Assert.Equal(0f, ((RectTransform)LevelButton(2, 0).transform.parent).anchoredPosition.x, 0);
        // A missing FadeOverlay counts as alpha 0, the same as a fully faded-out one.
        Assert.Equal(0f, GameObject.Find("FadeOverlay") == null ? 0f : GameObject.Find("FadeOverlay").GetComponent<Image>().color.a, 2);
    }

    [Fact]
    public void DebugBootListsResolutions_PlayLoadsTheMenuAtTheLowerOne()
    {
        // The screen size is set before DebugBoot loads, so its list is built for 1920×1080.
        Host.SetScreen(1920, 1080);
        Scenes.Register();
        Host.LoadScene("DebugBoot");
        Run(0.1f);
        string list = GameObject.Find("ResolutionLabel").GetComponentInChildren<Text>().text;
        // Each list entry begins on a new line, so the leading "\n" ties each match to the start
        // of an entry.
        Assert.Contains("\n1280x720 SAME", list);
        Assert.Contains("\n800x480 ", list);
        Assert.EndsWith("(1280x720)", GameObject.Find("ResolutionToggle").GetComponentInChildren<Text>().text);

        // With the toggle on, Play loads the menu at 1280 wide.
        GameObject.Find("ResolutionToggle").GetComponent<Toggle>().isOn = true;
        Click("Play");
        Run(0.2f);
        Assert.Equal("Menu3D", SceneManager.GetActiveScene().name);
        Assert.Equal(1280, Screen.width);
    }
}
