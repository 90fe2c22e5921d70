using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Enemies and paths: the chasing witch (J21), path and ground walkers (J23), the boss (J24), the cave lights (J25).
public class EnemyTests : World
{
    public EnemyTests() { TimeEx.gameScale = 1; }

    static PathWalker Walker(GameObject path, PathWalker.Behavior behavior)
    {
        GameObject go = new GameObject("Broom", typeof(Animator), typeof(BroomPatrolAnim));
        go.transform.SetParent(path.transform, false);
        PathWalker walker = go.AddComponent<PathWalker>();
        walker.behavior = behavior;
        walker.walkPixelPerSecond = 100;
        return walker;
    }

    // An L of two straight curves, 150 right then 150 up, from (1000, 500).
    static BezierSpline LSpline()
    {
        BezierSpline spline = new GameObject("Path").AddComponent<BezierSpline>();
        spline.transform.position = new Vector3(1000, 500, 0);
        spline.points = new[] { new Vector3(0, 0, 0), new Vector3(50, 0, 0), new Vector3(100, 0, 0), new Vector3(150, 0, 0),
                                new Vector3(150, 50, 0), new Vector3(150, 100, 0), new Vector3(150, 150, 0) };
        return spline;
    }

    [Fact]
    public void J23_path_walkers_reach_the_end_of_a_spline_or_go_round_a_circle()
    {
        PathWalker once = null, round = null;
        Host.Build(() =>
        {
            once = Walker(LSpline().gameObject, PathWalker.Behavior.PatrolOnce);
            GameObject circle = new GameObject("Circle");
            circle.transform.position = new Vector3(0, 0, 0);
            circle.AddComponent<CircleSpline>().radiusX = 100;
            round = Walker(circle, PathWalker.Behavior.Patrol);
        });

        Run(1.5f);
        Assert.InRange(once.transform.position.x, 1140, 1160);
        Assert.InRange(once.transform.position.y, 495, 510);
        Run(2.5f);
        Assert.Equal(new Vector3(1150, 650, 0), once.transform.position);

        // 4 s at 100 a second is 400 of the 628 round: past the half, at about 229 degrees, still going round.
        float angle = Mathf.Atan2(round.transform.position.y, round.transform.position.x) * Mathf.Rad2Deg + 360;
        Assert.InRange(angle, 220, 238);
        Run(2.5f);
        angle = Mathf.Atan2(round.transform.position.y, round.transform.position.x) * Mathf.Rad2Deg;
        Assert.InRange(angle, 0, 16);
        Assert.InRange(round.transform.position.magnitude, 99.9f, 100.1f);
    }

    [Fact]
    public void Patrol_on_an_open_spline_walks_back_from_the_end_and_turns_the_enemy()
    {
        PathWalker walker = null;
        Host.Build(() => walker = Walker(LSpline().gameObject, PathWalker.Behavior.Patrol));

        Run(2.9f);
        Assert.True(walker.GetComponent<BroomPatrolAnim>().isLeft());
        Run(0.6f);
        Assert.False(walker.GetComponent<BroomPatrolAnim>().isLeft());
        Run(1.5f);
        Assert.InRange(walker.transform.position.x, 1095, 1105);
        Assert.InRange(walker.transform.position.y, 499, 501);
    }

    [Fact]
    public void Walkers_keep_their_speed_where_the_curve_parameter_runs_unevenly()
    {
        // A straight curve whose handles sit at its start: B(t) = (300 t^3, 0).
        PathWalker walker = null;
        Host.Build(() =>
        {
            BezierSpline spline = new GameObject("Path").AddComponent<BezierSpline>();
            spline.points = new[] { new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(300, 0, 0) };
            walker = Walker(spline.gameObject, PathWalker.Behavior.PatrolOnce);
        });

        Run(1.5f);
        Assert.InRange(walker.transform.position.x, 146, 154);
    }

    [Fact]
    public void Spline_walkers_stop_at_the_end_or_walk_back_as_their_mode_says()
    {
        SplineWalker once = null, pingPong = null;
        Host.Build(() =>
        {
            once = new GameObject("Once").AddComponent<SplineWalker>();
            once.spline = LSpline();
            once.duration = 2;
            pingPong = new GameObject("PingPong").AddComponent<SplineWalker>();
            pingPong.spline = once.spline;
            pingPong.duration = 2;
            pingPong.mode = SplineWalkerMode.PingPong;
        });

        Run(1.5f);
        Assert.InRange(pingPong.transform.position.y, 570, 580);
        Run(1.5f);
        Assert.Equal(new Vector3(1150, 650, 0), once.transform.position);
        Assert.InRange(pingPong.transform.position.x, 1145, 1150);
        Assert.InRange(pingPong.transform.position.y, 500, 505);
    }

    [Fact]
    public void J23_ground_walker_turns_at_a_wall()
    {
        Host.SetLayerName(8, "Ground");
        GroundWalker walker = null;
        Host.Build(() =>
        {
            GameObject ground = new GameObject("Ground", typeof(BoxCollider2D)) { layer = 8 };
            ground.GetComponent<BoxCollider2D>().size = new Vector2(2000, 100);
            ground.transform.position = new Vector3(0, -50, 0);
            GameObject wall = new GameObject("Wall", typeof(BoxCollider2D)) { layer = 8 };
            wall.GetComponent<BoxCollider2D>().size = new Vector2(40, 400);
            wall.transform.position = new Vector3(200, 0, 0);

            GameObject go = new GameObject("GroundWalker", typeof(Animator));
            go.transform.position = new Vector3(0, 20, 0);
            walker = go.AddComponent<GroundWalker>();
            walker.ground = 1 << 8;
            walker.dir = PPhysicSimpleBody.WalkDir.Right;
            walker.speedPixelPerSeconds = 100;
        });

        float farthest = 0;
        for (int i = 0; i < 240; i++)
        {
            Run(1 / 60f);
            farthest = Mathf.Max(farthest, walker.transform.position.x);
        }

        Assert.InRange(farthest, 140, 180);
        Assert.Equal(PPhysicSimpleBody.WalkDir.Left, walker.dir);
        Assert.True(walker.transform.localScale.x < 0);
        Assert.True(walker.transform.position.x < farthest - 100);
        Assert.InRange(walker.transform.position.y, 18, 22);
    }

    // A level from the start (example/), with objects added the way its scene would hold them.
    static LevelSession Level(System.Action add)
    {
        Scenes.Register();
        Host.LoadScene("Stage_1_2");
        Host.Build(add);
        Run(0.1f);
        return GlobalGameOptions.getGlobalGameOptions().levelCore.currentSession;
    }

    static void Wall(float x)
    {
        GameObject wall = new GameObject("Wall", typeof(BoxCollider2D));
        wall.GetComponent<BoxCollider2D>().size = new Vector2(40, 400);
        wall.transform.position = new Vector3(x, 0, 0);
    }

    static void Tap()
    {
        Host.SetMouse(new Vector3(100, 650, 0), true);
        Run(1 / 60f);
        Host.SetMouse(new Vector3(100, 650, 0), false);
        Run(1 / 60f);
    }

    [Fact]
    public void J21_the_witch_follows_valnerel_and_kills_him_when_she_overtakes_him()
    {
        LevelSession session = Level(() => Wall(1300));
        Transform valnerel = GameObject.Find("Valnerel").transform, witch = GameObject.Find("Witch").transform;
        ValnerelController controller = valnerel.GetComponent<ValnerelController>();

        for (int i = 0; i < 600 && witch.position.x < 0; i++) Run(1 / 60f);
        float shownAt = witch.position.x;
        Run(0.5f);
        Assert.True(witch.position.x > shownAt + 150);
        Assert.True(witch.position.x < valnerel.position.x);
        Assert.Equal(2, controller.life);

        // Valnerel is stopped by the wall; she catches up with him.
        for (int i = 0; i < 600 && controller.life > 0; i++) Run(1 / 60f);
        Assert.True(controller.life <= 0);
        Assert.InRange(valnerel.position.x, 1200, 1280);
        Assert.True(witch.position.x > valnerel.position.x - 60);
        Run(0.5f);
        Assert.Equal("DIED", session.endReason);
    }

    [Fact]
    public void A_background_attacker_wakes_when_valnerel_touches_its_activation_trigger()
    {
        BackgroundAttacker attacker = null;
        Level(() =>
        {
            GameObject go = new GameObject("Broom", typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(DetectValnerel), typeof(KillOnTouch));
            go.transform.position = new Vector3(300, 100, 0);
            attacker = go.AddComponent<BackgroundAttacker>();
            attacker.activationBorder = 5000;
            GameObject trigger = new GameObject("Activation", typeof(BoxCollider2D), typeof(DetectValnerel), typeof(BackgroundAttackerActivation));
            trigger.GetComponent<BoxCollider2D>().size = new Vector2(20, 400);
            trigger.GetComponent<BoxCollider2D>().isTrigger = true;
            trigger.transform.SetParent(go.transform, false);
            trigger.transform.localPosition = new Vector3(400, -100, 0);
        });
        Transform valnerel = GameObject.Find("Valnerel").transform;

        for (int i = 0; i < 600 && valnerel.position.x < 740; i++) Run(1 / 60f);
        Assert.InRange(attacker.transform.localScale.x, 0.69f, 0.75f);
        Assert.True(attacker.transform.position.x < valnerel.position.x - 300);
    }

    [Fact]
    public void J24_the_boss_fairies_hits_empty_the_boss_bar_and_finish_the_level()
    {
        BossWitch boss = null;
        LevelSession session = Level(() =>
        {
            boss = LevelEnemies.Boss(GameObject.Find("Witch").GetComponent<WitchAi>(), GameObject.Find("Canvas").transform, 3);
            foreach (float x in new[] { 450f, 550f, 700f }) LevelEnemies.BossFairy(new Vector3(x, -120, 0));
        });
        Transform bar = GameObject.Find("ProgressPanel").transform;

        Run(3);
        Assert.Equal(3, Object.FindObjectsOfType<BossFairy>().Length);
        Assert.Equal("100%", bar.Find("Text").GetComponent<Text>().text);
        Run(5);
        Assert.Empty(Object.FindObjectsOfType<BossFairy>());
        Assert.Equal(100, session.getLevelFinishPercentAsInt());
        Assert.False(boss.GetComponent<WitchAi>().enabled);

        // The outro text scrolls; a tap speeds it up, a second one ends it.
        Run(2);
        Assert.Equal("0%", bar.Find("Text").GetComponent<Text>().text);
        Assert.True(boss.outroText.gameObject.activeSelf);
        Assert.Equal("UNKNOWN", session.endReason);
        Tap();
        Tap();
        Run(0.5f);
        Assert.Equal("FINISHED", session.endReason);
    }

    [Fact]
    public void J25_a_cave_light_switch_turns_the_light_back_on()
    {
        CaveMainLightSwitchOn light = null;
        Level(() =>
        {
            light = LevelEnemies.Cave(300, 450, 500, 800);
            light.globalDarker.transform.localScale = new Vector3(2, 2, 1);
        });
        Transform valnerel = GameObject.Find("Valnerel").transform;
        Material overlay = light.lightOverlayRenderer.sharedMaterial;

        for (int i = 0; i < 600 && valnerel.position.x < 480; i++) Run(1 / 60f);
        Assert.Equal(1, overlay.color.a);
        Assert.False(light.globalDarker.activeSelf);

        float scaleNearEnd = 0;
        for (int i = 0; i < 600 && valnerel.position.x < 800; i++)
        {
            Run(1 / 60f);
            if (valnerel.position.x > 720 && valnerel.position.x < 800) scaleNearEnd = light.globalDarker.transform.localScale.x;
        }
        Assert.InRange(scaleNearEnd, 1.8f, 2.3f);
        Run(0.1f);
        Assert.True(overlay.color.a < 0.2f);
        Assert.False(light.lightOverlayQuad.enabled);
        Assert.False(light.globalDarker.activeSelf);
    }
}
