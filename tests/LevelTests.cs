using System.Linq;
using UnityEngine;
using Xunit;

// Level play in the level scenes of example/LevelScene.cs, started through GameCore.
public class LevelTests : World
{
    GameCore core;

    public LevelTests()
    {
        LevelScene.OptionFolder().selectedGameOptionIndex = 0;
        Scenes.Register();
    }

    // Stage_1_<level> (level 2 up: level 1 first plays the story intro), opened the way the menu does.
    LevelCore Play(int level, int optionSet = 0)
    {
        LevelScene.OptionFolder().selectedGameOptionIndex = optionSet;
        Host.Build(() => core = new GameObject("GameCore").AddComponent<GameCore>());
        core.startLevel(1, level, true);
        Run(2 / 60f);
        return GlobalGameOptions.getGlobalGameOptions().levelCore;
    }

    static GameObject Valnerel { get { return GameObject.Find("Valnerel"); } }

    // Ground over the level's gap.
    static void Bridge(LevelScene.Numbers n)
    {
        GameObject bridge = new GameObject("Bridge", typeof(BoxCollider2D));
        bridge.transform.position = new Vector3(n.gapX + n.gapWidth / 2, LevelScene.GroundTop + LevelScene.StepHeight - 50, 0);
        bridge.GetComponent<BoxCollider2D>().size = new Vector2(n.gapWidth + 20, 100);
    }

    // The session holds the level's bonus total, finish and start positions; the intro overlay holds game time
    // until it has zoomed open, then starts the physics.
    [Fact]
    public void Level_core_opens_the_session_and_the_intro_starts_the_physics()
    {
        LevelCore level = Play(3);
        LevelScene.Numbers n = LevelScene.ForStage(3);

        Assert.Same(core.currentSession, level.currentSession);
        Assert.Equal("Stage_1_3", level.currentSession.levelName);
        Assert.Equal(n.bonuses, level.currentSession.bonusCount);
        Assert.Equal(n.finishX, level.currentSession.finishLinePosition);
        Assert.Equal(LevelScene.StartX, level.currentSession.valnerelStartPositionX);
        Assert.Equal("UNKNOWN", level.currentSession.endReason);

        InGameGui gui = Object.FindObjectOfType<InGameGui>();
        Run(1);
        Assert.Equal(InGameGui.HudState.LevelIntro, gui.state);
        Assert.Equal(0, TimeEx.gameScale);
        Assert.Equal(LevelScene.StartX, Valnerel.transform.position.x);
        RunUntil(() => gui.state == InGameGui.HudState.Game, 5);
        Assert.Equal(1, TimeEx.gameScale);
        Run(1);
        Assert.True(Valnerel.transform.position.x > LevelScene.StartX + 100);
        Assert.InRange(level.currentSession.avrgFPS, 59, 61);
        Assert.Equal(0, Host.ErrorCount);
    }

    // Valnerel runs by himself along the ground, up the step, and the camera follows him.
    [Fact]
    public void Valnerel_runs_along_the_ground_and_climbs_the_step()
    {
        Play(2);
        LevelScene.Numbers n = LevelScene.ForStage(2);
        RunUntil(() => Valnerel.transform.position.x > n.stepX + 400, 12);

        Vector3 p = Valnerel.transform.position;
        Assert.InRange(p.x, n.stepX + 400, n.gapX);
        Assert.InRange(p.y, LevelScene.GroundTop + LevelScene.StepHeight, LevelScene.GroundTop + LevelScene.StepHeight + 1.3f * LevelScene.ValnerelRadius + 1);
        Assert.True(Valnerel.GetComponent<PPhysicBody>().grounded);
        Assert.InRange(Camera.main.transform.position.x, p.x, p.x + 600);
        // The background tiles left behind came round ahead of the view.
        Assert.True(GameObject.Find("Hills").transform.GetChild(0).position.x > Camera.main.transform.position.x);
        Assert.Equal(0, Host.ErrorCount);
    }

    // The sky follows the camera in whole sprite widths: it stays within two of them left of the view's left edge.
    [Fact]
    public void Sky_background_stays_at_the_left_edge_of_the_view()
    {
        Play(2);
        Camera cam = Camera.main;
        RunUntil(() => cam.transform.position.x > 1000, 12);

        GameObject sky = GameObject.Find("Sky");
        float left = cam.transform.position.x - cam.aspect * cam.orthographicSize;
        float width = sky.GetComponent<SpriteRenderer>().sprite.bounds.size.x;
        Assert.InRange(sky.transform.position.x, left - 2 * width, left);
    }

    // A forced extra-wide ratio (a screenshot's size) keeps the 16:9 orthographic size, as an extra-wide screen does.
    [Fact]
    public void Camera_forced_to_an_extra_wide_ratio_keeps_the_16_9_size()
    {
        Play(2);
        Camera.main.GetComponent<MainCamera>().ForceScreen(2160, 1080);
        Assert.Equal(MainCamera.referenceOrhtographicSize, Camera.main.orthographicSize);
    }

    // On a 4:3 screen the view is taller, and its bottom still stops at the level's bottom line.
    [Fact]
    public void Camera_on_a_4_3_screen_shows_nothing_below_the_bottom_line()
    {
        Host.SetScreen(1024, 768);
        Play(2);
        RunUntil(() => Valnerel.transform.position.x > LevelScene.StartX + 100, 8);

        Camera cam = Camera.main;
        Assert.True(cam.orthographicSize > MainCamera.referenceOrhtographicSize);
        Assert.Equal(cam.GetComponent<MainCamera>().bottomLine, cam.transform.position.y - cam.orthographicSize, 0);
    }

    // A body running to the left at full speed is not reported as slow.
    [Fact]
    public void A_body_running_left_is_not_slow()
    {
        Play(2);
        RunUntil(() => Valnerel.transform.position.x > 700, 12);
        PPhysicController physics = Valnerel.GetComponent<PPhysicController>();
        Assert.False(physics.isSlow());
        physics.targetSpeed = -physics.targetSpeed;
        Run(1);
        Assert.True(physics.lastDeltaX < -4);
        Assert.False(physics.isSlow());
        Assert.Equal(0, Host.ErrorCount);
    }

    // A swipe across the gap draws a magic line that costs magic, and Valnerel runs over it.
    [Fact]
    public void A_swipe_draws_a_magic_line_that_valnerel_runs_on()
    {
        Play(2);
        LevelScene.Numbers n = LevelScene.ForStage(2);
        ValnerelController valnerel = Valnerel.GetComponent<ValnerelController>();
        RunUntil(() => Valnerel.transform.position.x > n.gapX - 350, 12);

        float y = LevelScene.GroundTop + LevelScene.StepHeight;
        Swipe(new Vector2(n.gapX - 60, y), new Vector2(n.gapX + n.gapWidth + 60, y));
        MagicLine line = Object.FindObjectOfType<MagicLine>();
        Assert.NotNull(line);
        Assert.True(line.CompareTag("MagicWay"));
        Assert.True(line.GetComponent<EdgeCollider2D>().points.Length > 2);
        Assert.InRange(valnerel.magic, 50, 95);

        RunUntil(() => Valnerel.transform.position.x > n.gapX + n.gapWidth + 100, 6);
        Assert.True(Valnerel.transform.position.x > n.gapX + n.gapWidth + 100);
        Assert.True(Valnerel.transform.position.y > y);
        Assert.Equal("UNKNOWN", core.currentSession.endReason);
        Assert.Equal(0, Host.ErrorCount);
    }

    // A magic line's path: straight points 15 apart, cuts with the length they removed.
    static MagicPathLine StraightPath(params float[] xs)
    {
        MagicPathLine path = new MagicPathLine(10, 40);
        foreach (float x in xs) path.appendPoint(new Vector2(x, 0), 3);
        return path;
    }

    // A cut by more than the whole path, from either end, empties it and returns the length it had.
    [Fact]
    public void Cutting_a_whole_path_returns_its_length()
    {
        Assert.Equal(30, StraightPath(0, 15, 30).reduceLengthsFromOrigin(40, null));
        Assert.Equal(30, StraightPath(0, 15, 30).reduceLengthsFromEnd(40));
    }

    // Cut away in steps of 0.3 from either end, a path of 30 gives back 30 in all, the last step too.
    [Fact]
    public void Cutting_a_path_away_in_steps_returns_its_whole_length()
    {
        MagicPathLine fromStart = StraightPath(0, 15, 30), fromEnd = StraightPath(0, 15, 30);
        float cutFromStart = 0, cutFromEnd = 0;
        while (fromStart.getSwipeList().Count > 1) cutFromStart += fromStart.reduceLengthsFromOrigin(0.3f, null);
        while (fromEnd.getSwipeList().Count > 1) cutFromEnd += fromEnd.reduceLengthsFromEnd(0.3f);

        Assert.InRange(cutFromStart, 29.99f, 30.01f);
        Assert.InRange(cutFromEnd, 29.99f, 30.01f);
    }

    // A press released where it started is a tap, not a swipe: near Valnerel it makes him jump and draws no line.
    [Fact]
    public void A_tap_near_valnerel_makes_him_jump_and_draws_no_line()
    {
        Play(2);
        RunUntil(() => Object.FindObjectOfType<InGameGui>().state == InGameGui.HudState.Game, 5);
        Run(0.5f);
        float ground = Valnerel.transform.position.y;
        Swipe(Valnerel.transform.position, Valnerel.transform.position, 1 / 60f);
        float top = Highest(() => Valnerel.transform.position.y, 30);

        Assert.True(top > ground + 50);
        Assert.Null(Object.FindObjectOfType<MagicLine>());
        Assert.Equal(100, Valnerel.GetComponent<ValnerelController>().magic);
        Assert.Equal(0, Host.ErrorCount);
    }

    // Touching a kill zone kills Valnerel: the session ends DIED and is saved, the death is broadcast.
    [Fact]
    public void A_kill_zone_kills_valnerel()
    {
        Play(2);
        Host.Build(() =>
        {
            GameObject thorns = new GameObject("Thorns", typeof(BoxCollider2D), typeof(DeadlyThrons));
            thorns.transform.position = new Vector3(600, LevelScene.GroundTop + 10, 0);
            thorns.GetComponent<BoxCollider2D>().size = new Vector2(40, 20);
            thorns.GetComponent<BoxCollider2D>().isTrigger = true;
        });
        RunUntil(() => core.currentSession.endReason != "UNKNOWN", 8);

        Assert.Equal("DIED", core.currentSession.endReason);
        Assert.InRange(core.currentSession.diePositionX, 500, 600);
        Assert.Equal(InGameGui.HudState.Dead, Object.FindObjectOfType<InGameGui>().state);
        Assert.True(Camera.main.GetComponent<MainCamera>().DoNotFollow);
        Assert.Equal(TouchCapture.None, Object.FindObjectOfType<MagicWand>().onTouchSwipeStart(new Vector2(0, 0)));
        SaveGame.getCurrent().load();
        Assert.Equal("DIED", SaveGame.getCurrent().getAllSessions().Last().endReason);
        Assert.Equal(0, Host.ErrorCount);
    }

    // The corpse's jump is timed in game time: it rises as high at 30 frames a second as at 60.
    [Fact]
    public void The_corpse_jumps_as_high_at_any_frame_rate()
    {
        float Top(int framesPerSecond)
        {
            ValnerelDiePhysic corpse = null;
            Host.Build(() => corpse = new GameObject("ValnerelCorpse", typeof(ValnerelDiePhysic)).GetComponent<ValnerelDiePhysic>());
            corpse.sleepTime = 0;
            return Highest(() => corpse.transform.position.y, framesPerSecond * 3 / 2, 1f / framesPerSecond);
        }

        float atSixty = Top(60);
        Assert.InRange(atSixty, 250, 350);
        Assert.InRange(Top(30), atSixty * 0.95f, atSixty * 1.05f);
    }

    // Reaching the finish line ends the level once: session FINISHED, saved, level finished in the overview.
    [Fact]
    public void The_finish_line_ends_the_level()
    {
        Play(2);
        LevelScene.Numbers n = LevelScene.ForStage(2);
        Host.Build(() => Bridge(n));
        RunUntil(() => core.currentSession.endReason != "UNKNOWN", 40);

        Assert.Equal("FINISHED", core.currentSession.endReason);
        Assert.InRange(Valnerel.transform.position.x, n.finishX - 60, n.finishX + 60);
        Assert.Equal(InGameGui.HudState.Finished, Object.FindObjectOfType<InGameGui>().state);
        Run(2);
        Assert.Equal("FINISHED", core.currentSession.endReason);
        Assert.True(Camera.main.GetComponent<MainCamera>().DoNotFollow);
        SaveGame.getCurrent().load();
        Assert.True(SaveGame.getCurrent().getLevelOverview("Stage_1_2", 2).levelFinished);
        Assert.Equal(1, SaveGame.getCurrent().getAllSessions().Count(s => s.endReason == "FINISHED"));
        Assert.Equal(0, Host.ErrorCount);
    }

    // A first finish of a level after more than 10 deaths in a row on it counts as an awesome run, one after a single
    // death does not: the check walks back through the earlier sessions and counts each of them once.
    [Fact]
    public void A_first_finish_after_many_deaths_in_a_row_is_an_awesome_run()
    {
        PlayerPrefs.SetInt("STARTED", 2);
        Host.Build(() => core = new GameObject("GameCore").AddComponent<GameCore>());
        System.Func<int, int, LevelCore> finishAfterDeaths = (stage, deaths) =>
        {
            for (int i = 0; i <= deaths; i++)
            {
                if (i > 0) GlobalGameOptions.getGlobalGameOptions().levelCore.onValnerelDied(LevelScene.StartX, 0, "DIED");
                core.startLevel(1, stage, i == 0);
                Run(2 / 60f);
            }
            LevelCore level = GlobalGameOptions.getGlobalGameOptions().levelCore;
            level.onLevelFinished();
            return level;
        };

        Assert.False(finishAfterDeaths(4, 1).AwesomeEvent);
        Assert.True(finishAfterDeaths(5, 11).AwesomeEvent);
    }

    // Escape pauses (time stands still), resume counts 3-2-1 and restarts time; retry from pause saves USER_RETRY.
    [Fact]
    public void Pause_resume_and_retry_from_pause()
    {
        LevelCore level = Play(2);
        InGameGui gui = Object.FindObjectOfType<InGameGui>();
        RunUntil(() => gui.state == InGameGui.HudState.Game, 5);
        Host.PressKey(KeyCode.Escape);
        Run(1);
        float x = Valnerel.transform.position.x;
        Run(1);
        Assert.True(level.isPaused());
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(x, Valnerel.transform.position.x);

        Click("ButtonResume");
        RunUntil(() => !level.isPaused(), 5);
        Assert.Equal(1, Time.timeScale);
        Run(0.5f);
        Assert.True(Valnerel.transform.position.x > x);
        Assert.Equal(1, core.currentSession.numPauses);

        LevelSession first = core.currentSession;
        RunUntil(() => gui.state == InGameGui.HudState.Game, 5);
        Host.PressKey(KeyCode.Escape);
        Run(1);
        Click("ButtonRetry");
        Run(2 / 60f);
        Assert.Equal("USER_RETRY", first.endReason);
        Assert.NotSame(first, core.currentSession);
        Assert.Equal("Stage_1_2", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal(1, Time.timeScale);
        SaveGame.getCurrent().load();
        Assert.Equal("USER_RETRY", SaveGame.getCurrent().getAllSessions().First().endReason);
        Assert.Equal(0, Host.ErrorCount);
    }

    // A bonus is counted; each power-up does what it says (faster, bigger, jumping).
    [Fact]
    public void Bonuses_count_and_power_ups_change_valnerel()
    {
        Play(3);
        LevelScene.Numbers n = LevelScene.ForStage(3);
        GameObject speed = GameObject.Find("PowerUp");
        Assert.NotNull(speed.GetComponent<PowerUpSpeedChange>());
        speed.transform.position = new Vector3(450, LevelScene.GroundTop + 40, 0);
        Host.Build(() =>
        {
            PowerUp<PowerUpResize>(800, LevelScene.GroundTop + 40);
            PowerUp<PowerUpFrogJump>(1300, LevelScene.GroundTop + LevelScene.StepHeight + 40);
            Bridge(n);
        });

        PPhysicController physics = Valnerel.GetComponent<PPhysicController>();
        float run = GlobalGameOptions.getGlobalGameOptions().options.ValnerelRunSpeed;
        RunUntil(() => Valnerel.transform.position.x > 520, 12);
        Assert.Equal(1, core.currentSession.collectedBonus);
        Assert.Equal(n.bonuses, core.currentSession.bonusCount);
        Run(0.2f);
        Assert.Equal(run * 1.5f, physics.targetSpeed, 1);

        RunUntil(() => Valnerel.transform.position.x > 800, 6);
        Run(0.6f);
        Assert.Equal(1.5f, Valnerel.transform.localScale.x, 2);

        RunUntil(() => Valnerel.transform.position.x > 1300, 6);
        float top = Highest(() => Valnerel.transform.position.y, 60);
        Assert.True(top > LevelScene.GroundTop + 150);

        // The speed change, picked up first, lasts 4 s; the others 1 s each.
        Run(1.5f);
        Assert.Equal("UNKNOWN", core.currentSession.endReason);
        Assert.Equal(1, Valnerel.transform.localScale.x, 2);
        Assert.Equal(run, physics.targetSpeed, 1);
        Assert.Equal(0, Host.ErrorCount);
    }

    // A resize power-up scales Valnerel from the character scale of the options and ends back at it.
    [Fact]
    public void A_resize_power_up_ends_at_the_configured_character_scale()
    {
        GameOptionSet options = LevelScene.OptionFolder().availableOptionSets[0];
        options.ValnerelScale = 0.8f;
        try
        {
            Play(2);
            Host.Build(() => PowerUp<PowerUpResize>(600, LevelScene.GroundTop + 40));
            RunUntil(() => Valnerel.transform.position.x > 600, 12);
            Run(0.6f);
            Assert.Equal(1.2f, Valnerel.transform.localScale.x, 2);
            Run(1.5f);
            Assert.Equal(0.8f, Valnerel.transform.localScale.x, 2);
        }
        finally
        {
            options.ValnerelScale = 1;
        }
    }

    static void PowerUp<T>(float x, float y) where T : BasePowerUp
    {
        GameObject go = new GameObject("PowerUp", typeof(BoxCollider2D), typeof(DetectValnerel), typeof(T));
        go.transform.position = new Vector3(x, y, 0);
        go.GetComponent<BoxCollider2D>().size = new Vector2(40, 40);
        go.GetComponent<BoxCollider2D>().isTrigger = true;
        go.GetComponent<T>().activeDuration = 1;
    }

    // A level trigger touched by Valnerel starts an obstacle that waits for it.
    [Fact]
    public void A_trigger_starts_an_obstacle()
    {
        Play(2);
        ObstacleMove obstacle = null;
        Host.Build(() =>
        {
            obstacle = new GameObject("Block", typeof(InitOnValnerelBorder), typeof(ObstacleMove)).GetComponent<ObstacleMove>();
            obstacle.transform.position = new Vector3(1400, 200, 0);
            obstacle.distances = new float[] { 100 };
            // It waits for OnInit: its border lies out of reach, so only the trigger can start it.
            obstacle.GetComponent<InitOnValnerelBorder>().border = -10000;
            GameObject trigger = new GameObject("Trigger", typeof(BoxCollider2D), typeof(DetectValnerel), typeof(GameTriggerEvent));
            trigger.transform.position = new Vector3(800, 0, 0);
            trigger.GetComponent<BoxCollider2D>().size = new Vector2(20, 600);
            trigger.GetComponent<BoxCollider2D>().isTrigger = true;
            trigger.GetComponent<GameTriggerEvent>().type = GameTriggerEvent.GameTrigger.Paused;
            trigger.GetComponent<GameTriggerEvent>().triggerReceiver = new[] { obstacle.gameObject };
        });

        RunUntil(() => Valnerel.transform.position.x > 700, 10);
        Assert.Equal(1400, obstacle.transform.position.x);
        Assert.False(obstacle.inited);
        RunUntil(() => Valnerel.transform.position.x > 820, 3);
        Run(0.5f);
        Assert.True(obstacle.inited);
        Assert.True(obstacle.transform.position.x > 1400);
        Assert.Equal(0, Host.ErrorCount);
    }

    // The fairy follows Valnerel; with limited paths the last path exhausts her: she falls and warns.
    [Fact]
    public void The_fairy_follows_and_is_exhausted_by_the_last_path()
    {
        Play(2, 1);
        GameObject fairy = GameObject.Find("Fairy");
        Run(4);
        Assert.InRange(fairy.transform.position.x - Valnerel.transform.position.x, -60, 60);

        ValnerelController valnerel = Valnerel.GetComponent<ValnerelController>();
        float y = Valnerel.transform.position.y + 100;
        for (int i = 0; i < 20 && valnerel.magic > 0; i++)
        {
            float x = Valnerel.transform.position.x + 200;
            Swipe(new Vector2(x, y), new Vector2(x + 80, y), 0.1f);
        }
        Assert.Equal(0, valnerel.magic);
        float fairyY = fairy.transform.position.y;
        Run(1);
        Assert.True(fairy.transform.position.y < fairyY - 200);
        Assert.Null(Object.FindObjectOfType<MagicLine>());
        GameObject warning = Object.FindObjectOfType<InGameGui>().warningText;
        Assert.True(warning.activeInHierarchy);
        Assert.Equal(ValnerelI18N.instance.getTranslated(ValnerelI18N.Keys.fairy_exhausted), warning.GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal(0, Host.ErrorCount);
    }

    // InitOnValnerelBorder keeps its sleeping object waiting until Valnerel comes within its border, then sends
    // OnInit once; an object with a renderer sleeps until the camera's view reaches it.
    [Fact]
    public void Init_on_valnerel_border_and_the_camera_wake_sleeping_objects()
    {
        Play(2);
        ObstacleMove obstacle = null;
        ObstacleUpDown far = null;
        Host.Build(() =>
        {
            obstacle = new GameObject("Block", typeof(InitOnValnerelBorder), typeof(SleepTillOnRender), typeof(ObstacleMove), typeof(InitCount)).GetComponent<ObstacleMove>();
            obstacle.transform.position = new Vector3(1000, 200, 0);
            obstacle.distances = new float[] { 100 };
            obstacle.GetComponent<InitOnValnerelBorder>().border = 300;
            far = new GameObject("Far", typeof(SpriteRenderer), typeof(SleepTillOnRender), typeof(ObstacleUpDown)).GetComponent<ObstacleUpDown>();
            far.transform.position = new Vector3(1600, 200, 0);
        });

        RunUntil(() => Valnerel.transform.position.x > 650, 10);
        Assert.False(obstacle.enabled);
        Assert.Equal(1000, obstacle.transform.position.x);
        Assert.False(far.enabled);
        RunUntil(() => Valnerel.transform.position.x > 720, 3);
        Run(0.5f);
        Assert.True(obstacle.inited);
        Assert.True(obstacle.transform.position.x > 1000);
        Assert.Equal(1, obstacle.GetComponent<InitCount>().count);

        Camera cam = Camera.main;
        RunUntil(() => far.enabled, 10);
        Assert.InRange(cam.transform.position.x + cam.aspect * cam.orthographicSize, 1600, 1620);
        Assert.Equal(0, Host.ErrorCount);
    }

    class InitCount : MonoBehaviour
    {
        public int count;
        void OnInit() { count++; }
    }

    // WaitForValnerelElement puts its object to sleep until the camera's right edge comes near, then wakes it.
    [Fact]
    public void Wait_for_valnerel_element_sleeps_until_the_camera_comes_near()
    {
        Play(2);
        ObstacleMove obstacle = null;
        Host.Build(() =>
        {
            obstacle = new GameObject("Block", typeof(WaitForValnerelElement), typeof(ObstacleMove)).GetComponent<ObstacleMove>();
            obstacle.transform.position = new Vector3(1600, 200, 0);
            obstacle.distances = new float[] { 100 };
        });
        Run(0.1f);
        Assert.False(obstacle.enabled);

        Camera cam = Camera.main;
        RunUntil(() => cam.transform.position.x + cam.aspect * cam.orthographicSize + 100 > 1600, 10);
        Assert.Equal(1600, obstacle.transform.position.x);
        Run(0.5f);
        Assert.True(obstacle.enabled);
        Assert.True(obstacle.transform.position.x > 1600);
        Assert.Equal(0, Host.ErrorCount);
    }
}
