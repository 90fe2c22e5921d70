using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The in-game screens, the level intro's stage label, the story intro and the tutorial, in the scenes of example/
// started through GameCore, driven frame by frame.
public class ScreenTests : World
{
    GameCore core;

    public ScreenTests()
    {
        LevelScene.OptionFolder().selectedGameOptionIndex = 0;
        Scenes.Register();
        Host.Build(() => core = new GameObject("GameCore").AddComponent<GameCore>());
    }

    static InGameGui Hud { get { return UnityEngine.Object.FindObjectOfType<InGameGui>(); } }
    static GameObject Valnerel { get { return GameObject.Find("Valnerel"); } }
    static string Scene { get { return SceneManager.GetActiveScene().name; } }

    // Stage_1_<level>, opened the way the menu does, played until the level intro has handed over to the game.
    InGameGui Play(int level)
    {
        core.startLevel(1, level, true);
        RunUntil(() => Hud != null && Hud.state == InGameGui.HudState.Game, 5);
        Assert.Equal(InGameGui.HudState.Game, Hud.state);
        return Hud;
    }

    // Puts Valnerel on the ground after the gap, just before x.
    static void PlaceValnerel(float x)
    {
        Valnerel.transform.position = new Vector3(x, LevelScene.GroundTop + LevelScene.StepHeight + LevelScene.ValnerelRadius, 0);
    }

    static RectTransform Rect(string name) { return (RectTransform)GameObject.Find(name).transform; }

    // The level intro spells the stage label as one sprite letter per glyph, then starts the game.
    [Fact]
    public void Level_intro_builds_the_stage_label_letters()
    {
        core.startLevel(1, 4, true);
        RunUntil(() => Camera.main != null && Camera.main.GetComponentInChildren<SpriteText>() != null
            && Camera.main.GetComponentInChildren<SpriteText>().letter.Count > 0, 3);
        SpriteText label = Camera.main.GetComponentInChildren<SpriteText>();
        string text = GameObject.Find("IntroStageLabel").GetComponent<Text>().text;

        Assert.Contains("4", text);
        Assert.Equal(text.Count(c => !char.IsWhiteSpace(c)), label.letter.Count);
        Assert.True(label.letter.Last().lastInLine);
        Assert.All(label.letter, l => Assert.Equal("HUD", l.spriteRenderer.sortingLayerName));
        Assert.Equal(0, TimeEx.gameScale);
        RunUntil(() => Hud.state == InGameGui.HudState.Game, 4);
        Assert.Equal(1, TimeEx.gameScale);
        Assert.Equal(0, Host.ErrorCount);
    }

    // The very first level 1 plays the story intro: three texts, the fairy's strike, the logo, then level 1 opens.
    [Fact]
    public void Story_intro_ends_in_level_1()
    {
        core.startLevel(1, 1, true);
        Run(1 / 30f);
        Assert.Equal("Stage_1_intro", Scene);
        RunUntil(() => GameObject.Find("IntroLogo") != null, 40);
        Run(0.5f);
        Assert.True(GameObject.Find("IntroWitch").transform.position.y < 150);
        RunUntil(() => Scene == "Stage_1_1", 10);

        Assert.Equal("Stage_1_1", Scene);
        Assert.Equal(0, Host.ErrorCount);
    }

    // The intro's skip button goes to level 1 at once.
    [Fact]
    public void Skipping_the_story_intro_opens_level_1()
    {
        core.startLevel(1, 1, true);
        Run(3);
        Click("ButtonSkipIntro");
        Run(0.3f);
        Assert.Equal("Stage_1_1", Scene);
    }

    // The died screen opens when Valnerel falls into the gap; retry starts the level again.
    [Fact]
    public void Died_screen_opens_on_death_and_retry_restarts_the_level()
    {
        Play(2);
        LevelSession first = core.currentSession;
        RunUntil(() => Hud.state == InGameGui.HudState.Dead, 20);
        Assert.Equal("DIED", first.endReason);
        Run(1);
        Assert.Equal(0, Rect("ButtonExit").anchoredPosition.x, 1);
        Assert.Equal(169, Rect("ButtonRetry").anchoredPosition.y, 1);
        Assert.NotNull(GameObject.Find("ButtonShare").GetComponentInChildren<RawImage>().texture);

        Click("ButtonRetry");
        Run(0.1f);
        Assert.Equal("Stage_1_2", Scene);
        Assert.NotSame(first, core.currentSession);
        Assert.Equal(InGameGui.HudState.LevelIntro, Hud.state);
        Assert.Equal(0, Host.ErrorCount);
    }

    // Exit on the died screen goes back to the menu.
    [Fact]
    public void Died_screen_exit_returns_to_the_menu()
    {
        Play(2);
        RunUntil(() => Hud.state == InGameGui.HudState.Dead, 20);
        Run(1);
        Click("ButtonExit");
        Run(0.1f);
        Assert.Equal("Menu3D", Scene);
    }

    // The finished screen opens at the finish line, counts the gems and its next button opens the next level.
    [Fact]
    public void Finished_screen_opens_at_the_finish_and_next_opens_the_next_level()
    {
        Play(2);
        PlaceValnerel(LevelScene.ForStage(2).finishX - 100);
        RunUntil(() => Hud.state == InGameGui.HudState.Finished, 5);
        Assert.Equal("FINISHED", core.currentSession.endReason);
        Run(3);
        Assert.Equal("0/" + core.currentSession.bonusCount, GameObject.Find("BonusText").GetComponent<Text>().text);
        Assert.Equal(169, Rect("ButtonNext").anchoredPosition.y, 1);

        Click("ButtonNext");
        Run(0.1f);
        Assert.Equal("Stage_1_3", Scene);
        Assert.Equal(0, Host.ErrorCount);
    }

    // The pause button stops time and opens the pause screen; resume counts 3-2-1 and gives the game back.
    [Fact]
    public void Pause_screen_opens_on_pause_and_resume_counts_down()
    {
        Play(2);
        Click("ButtonPause");
        Run(1);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(InGameGui.HudState.Pause, Hud.state);
        Assert.Equal(169, Rect("ButtonResume").anchoredPosition.y, 1);

        Click("ButtonResume");
        Run(0.7f);
        Assert.Equal("3", GameObject.Find("LabelCount").GetComponent<Text>().text);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(0, Rect("ButtonShare").anchoredPosition.y, 1);
        Run(2.5f);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(InGameGui.HudState.Game, Hud.state);
        Assert.Null(GameObject.Find("PauseScreen"));
        Assert.Equal(1, core.currentSession.numPauses);
        Assert.Equal(0, Host.ErrorCount);
    }

    // Escape pauses; exit from the pause screen ends the session as USER_ABORT and opens the menu.
    [Fact]
    public void Pause_screen_exit_aborts_the_level()
    {
        Play(2);
        LevelSession session = core.currentSession;
        Host.PressKey(KeyCode.Escape);
        Run(1);
        Assert.Equal(InGameGui.HudState.Pause, Hud.state);
        Click("ButtonExit");
        Run(0.1f);
        Assert.Equal("USER_ABORT", session.endReason);
        Assert.Equal("Menu3D", Scene);
        Assert.Equal(1, Time.timeScale);
    }

    // The pause screen's option-set list switches the option set and restarts the level with it.
    [Fact]
    public void Pause_screen_option_sets_restart_the_level_with_the_chosen_set()
    {
        Play(2);
        Click("ButtonPause");
        Run(1);
        Click("ButtonOptionSets");
        Run(0.1f);
        Assert.Null(GameObject.Find("PauseScreen"));
        Button[] sets = GameObject.Find("Content").GetComponentsInChildren<Button>();
        Assert.Equal(LevelScene.OptionFolder().availableOptionSets.Count, sets.Length);
        sets[1].onClick.Invoke();
        Run(0.1f);
        Assert.Equal("Stage_1_2", Scene);
        Assert.Equal(1, GlobalGameOptions.getGlobalGameOptions().gameOptionFolder.selectedGameOptionIndex);
        Assert.Equal(1, Time.timeScale);
    }

    // Going to the background opens the pause screen without a screenshot: share then has nothing to share and stays shut.
    [Fact]
    public void Pause_from_the_background_has_no_share()
    {
        Play(2);
        Host.ApplicationPause(true);
        Run(1);
        Assert.Equal(InGameGui.HudState.Pause, Hud.state);
        Click("ButtonShare");
        Run(0.5f);
        Assert.Null(GameObject.Find("ShareScreen"));
        Assert.Equal(0, Host.ErrorCount);
    }

    // Share from the pause screen takes its screenshot, shows it, and back returns to the pause screen.
    [Fact]
    public void Share_screen_takes_its_shot_and_returns_to_the_caller()
    {
        Play(2);
        Click("ButtonPause");
        Run(1);
        Click("ButtonShare");
        Run(1);
        GameObject share = GameObject.Find("ShareScreen");
        Assert.NotNull(share);
        Assert.Equal(0, Rect("ButtonResume").anchoredPosition.y, 1);
        Texture shot = share.GetComponentInChildren<RawImage>().texture;
        Assert.Equal(Screen.width, shot.width);
        Assert.Equal(0.8f, GameObject.Find("Screenshot").transform.localScale.x, 2);

        Click("ButtonResumeShare");
        Run(1);
        Assert.Null(GameObject.Find("ShareScreen"));
        Assert.NotNull(GameObject.Find("PauseScreen"));
        Assert.Equal(169, Rect("ButtonResume").anchoredPosition.y, 1);
        Assert.Equal(0, Host.ErrorCount);
    }

    // After the last level the credits scroll in on a click and end on the next.
    [Fact]
    public void Credits_scroll_starts_and_ends_on_clicks()
    {
        Play(18);
        PlaceValnerel(LevelScene.ForStage(18).finishX - 100);
        RunUntil(() => Hud.state == InGameGui.HudState.Finished, 5);
        Run(4);
        Click("ButtonLastLevelDone");
        Run(1);
        GameObject text = GameObject.Find("FinalText");
        Assert.NotNull(text);
        Assert.Null(GameObject.Find("Content"));
        float y = text.transform.localPosition.y;
        Run(1);
        Assert.InRange(text.transform.localPosition.y, y + 50, y + 60);

        Click("ButtonLastLevelDone");
        Run(1);
        Assert.Null(GameObject.Find("FinalText"));
        Assert.NotNull(GameObject.Find("Content"));
        Assert.Equal(0, Host.ErrorCount);
    }

    // The developer screenshot keys write PNG files into the data folder's screenshots folder.
    [Fact]
    public void Screenshot_key_writes_a_png()
    {
        Play(2);
        string folder = Path.Combine(dataPath, "screenshots");
        Host.PressKey(KeyCode.K);
        Run(0.1f);
        Host.PressKey(KeyCode.I);
        Run(0.2f);

        byte[] png = File.ReadAllBytes(Path.Combine(folder, "screenshot-001.png"));
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, png.Take(4).ToArray());
        Assert.Equal(Screen.width, (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19]);
        byte[] hd = File.ReadAllBytes(Path.Combine(folder, "screenshot-001_hd.png"));
        Assert.Equal(1920, (hd[16] << 24) | (hd[17] << 16) | (hd[18] << 8) | hd[19]);
        Assert.Equal(1, TimeEx.gameScale);
    }

    // Level 1 after the story intro (skipped), with the tutorial; the example level's gap bridged and its ground made long.
    Text Tutorial()
    {
        core.startLevel(1, 1, true);
        Run(0.1f);
        Click("ButtonSkipIntro");
        RunUntil(() => Hud != null && Hud.state == InGameGui.HudState.Game, 5);
        LevelScene.Numbers n = LevelScene.ForStage(1);
        Host.Build(() =>
        {
            GameObject bridge = new GameObject("Bridge", typeof(BoxCollider2D));
            bridge.transform.position = new Vector3(n.gapX + 10000, LevelScene.GroundTop + LevelScene.StepHeight - 50, 0);
            bridge.GetComponent<BoxCollider2D>().size = new Vector2(20000, 100);
        });
        return GameObject.Find("TutorialSection").GetComponent<Text>();
    }

    // The drawing section's goal: three lines, drawn once its hint is up.
    static void DrawThreeLines()
    {
        Run(1.5f);
        for (int i = 0; i < 3; i++)
        {
            Vector2 v = Valnerel.transform.position;
            Swipe(v + new Vector2(100, 150), v + new Vector2(300, 150));
        }
    }

    // The tutorial's latest mushroom, while Valnerel has not got past it.
    static GameObject MushroomAhead()
    {
        return UnityEngine.Object.FindObjectsOfType<BoxCollider2D>().Select(c => c.gameObject)
            .FirstOrDefault(m => m.name == "TutorialMushroom(Clone)" && m.transform.position.x > Valnerel.transform.position.x);
    }

    // The tutorial's sections follow each other as each goal is met, then the finish line ends the level.
    [Fact]
    public void Tutorial_runs_its_sections_in_order()
    {
        Text section = Tutorial();
        var seen = new List<string>();
        Func<string> current = () =>
        {
            string s = section.text;
            if (!s.Contains(" ") && (seen.Count == 0 || seen.Last() != s)) seen.Add(s);
            return seen.LastOrDefault();
        };
        RunUntil(() => current() == "TutorialSectionDraw", 5);
        DrawThreeLines();
        RunUntil(() => current() == "TutorialSectionDrawOvercome", 5);
        foreach (string next in new[] { "TutorialSectionOvertakeWitch", "TutorialSectionBonus" })
        {
            RunUntil(() => MushroomAhead() != null, 5);
            PlaceValnerel(MushroomAhead().transform.position.x + 100);
            RunUntil(() => current() == next, 5);
        }
        RunUntil(() => GameObject.Find("TutorialBonus(Clone)") != null, 3);
        foreach (GameObject bonus in UnityEngine.Object.FindObjectsOfType<Bonus>().Select(b => b.gameObject).Where(b => b.name == "TutorialBonus(Clone)").ToArray())
        {
            Valnerel.transform.position = bonus.transform.position;
            Run(1 / 30f);
        }
        RunUntil(() => current() == "TutorialSectionDone", 20);
        RunUntil(() => core.currentSession.endReason != "UNKNOWN", 10);

        Assert.Equal(new[] { "TutorialSectionIntro", "TutorialSectionDraw", "TutorialSectionDrawOvercome", "TutorialSectionOvertakeWitch",
            "TutorialSectionBonus", "TutorialSectionLevel", "TutorialSectionExhaustion", "TutorialSectionDone" }, seen.Take(8));
        Assert.Equal("FINISHED", core.currentSession.endReason);
        Assert.Equal(0, Host.ErrorCount);
    }

    // Standing still while the game is paused is no failure in front of the mushroom.
    [Fact]
    public void Pausing_before_the_tutorial_mushroom_is_no_failure()
    {
        Text section = Tutorial();
        RunUntil(() => section.text == "TutorialSectionDraw", 5);
        DrawThreeLines();
        RunUntil(() => section.text == "TutorialSectionDrawOvercome", 5);
        RunUntil(() => MushroomAhead() != null, 2);
        Click("ButtonPause");
        Run(3);
        Assert.Null(GameObject.Find("Wrong"));
    }

    // The tutorial's own object, and its internal helpers made through reflection.
    static TutorialControl Control { get { return UnityEngine.Object.FindObjectOfType<TutorialControl>(); } }
    static object Make(string type, params object[] args) { return Activator.CreateInstance(typeof(TutorialControl).Assembly.GetType(type), args); }
    static object Call(object target, string method) { return target.GetType().GetMethod(method, Type.EmptyTypes).Invoke(target, null); }

    // A mushroom removed far behind the camera is no longer counted as passed while another one still lies ahead.
    [Fact]
    public void Tutorial_mushrooms_are_not_passed_while_one_lies_ahead()
    {
        Tutorial();
        object mushrooms = Make("TutorialObstacleManager", Control);
        float x = Valnerel.transform.position.x;
        Camera.main.transform.SetX(x);
        Call(mushrooms, "dropObstacles");
        Camera.main.transform.SetX(x + 3000);
        Call(mushrooms, "dropObstacles");
        Valnerel.transform.SetX(x + 3000);

        Assert.False((bool)Call(mushrooms, "onUpdateContinuesMushrooms"));
        Assert.Equal(1, mushrooms.GetType().GetProperty("numPlacedObstacles", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mushrooms));
    }

    // In the three-mushroom step, a failure starts the row again, and its marks with it.
    [Fact]
    public void Tutorial_mushroom_row_failure_clears_the_marks()
    {
        Text section = Tutorial();
        var sections = (System.Collections.IList)typeof(TutorialControl).GetField("sectionList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Control);
        sections[2] = Make("TutorialSectionDrawOvercome2", Control);
        RunUntil(() => section.text == "TutorialSectionDraw", 5);
        DrawThreeLines();
        RunUntil(() => section.text == "TutorialSectionDrawOvercome2", 5);
        RunUntil(() => MushroomAhead() != null, 5);
        PlaceValnerel(MushroomAhead().transform.position.x + 100);
        Image[] marks = GameObject.Find("Marks").GetComponentsInChildren<Image>(true);
        RunUntil(() => marks.Any(m => m.color.Equals(Color.green)), 1);
        Assert.Contains(marks, m => m.color.Equals(Color.green));

        RunUntil(() => GameObject.Find("Wrong") != null, 10);
        Assert.NotNull(GameObject.Find("Wrong"));
        Assert.DoesNotContain(marks, m => m.color.Equals(Color.green));
    }

    // A skip during the witch step ends it through its success display, which an overtaking try does not undo.
    [Fact]
    public void Tutorial_skip_in_the_witch_step_is_not_undone_by_an_overtaking_try()
    {
        Text section = Tutorial();
        RunUntil(() => section.text == "TutorialSectionDraw", 5);
        DrawThreeLines();
        RunUntil(() => section.text == "TutorialSectionDrawOvercome", 5);
        RunUntil(() => MushroomAhead() != null, 5);
        PlaceValnerel(MushroomAhead().transform.position.x + 100);
        RunUntil(() => section.text == "TutorialSectionOvertakeWitch", 5);
        Run(0.5f);
        Click("ButtonSkipTutorial");
        Run(0.5f);
        Control.onTryOvertakeValnerel();

        RunUntil(() => section.text == "TutorialSectionDone", 5);
        Assert.Equal("TutorialSectionDone", section.text);
    }

    // An element switched off by its finished slide-out is switched on again when shown at once.
    [Fact]
    public void Tutorial_element_shown_at_once_after_a_slide_out_is_active()
    {
        GameObject label = new GameObject("Label", typeof(Text));
        var element = new TutorialSkipTutorialLabelElement(label, 0.5f);
        element.setVisible(true);
        element.update(1);
        element.setVisible(false);
        element.update(2);
        Assert.False(label.activeSelf);

        element.setVisibleNow(true);
        Assert.Equal(TutorialElementState.Visible, element.getVisibleState());
        Assert.True(label.activeSelf);
    }

    // A text fade-in element fades the texts below its object, though it switches the object off first.
    [Fact]
    public void Tutorial_text_fade_in_reaches_the_texts_of_its_object()
    {
        GameObject label = new GameObject("Label", typeof(Text));
        var element = (TutorialElement)Make("TutorialTextFadeInElement", label, 0.5f, 0.5f, 0.5f);
        Assert.Equal(0, label.GetComponent<Text>().color.a);
        element.setVisible(true);
        element.update(1);
        Assert.Equal(0.5f, label.GetComponent<Text>().color.a);
    }

    // Skip ends the current section and jumps to the last one, which places the finish line ahead.
    [Fact]
    public void Skip_jumps_to_the_end_of_the_tutorial()
    {
        Text section = Tutorial();
        RunUntil(() => GameObject.Find("ButtonSkipTutorial").transform.localPosition.x < 600, 5);
        Run(1);
        Click("ButtonSkipTutorial");
        RunUntil(() => section.text == "TutorialSectionDone", 2);
        Assert.Equal("TutorialSectionDone", section.text);
        Assert.InRange(GameObject.Find("Finishline").transform.position.x, Valnerel.transform.position.x, Valnerel.transform.position.x + 1500);
        RunUntil(() => core.currentSession.endReason != "UNKNOWN", 10);
        Assert.Equal("FINISHED", core.currentSession.endReason);
    }
}
