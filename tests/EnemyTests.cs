/*
 * Tests for enemies and paths. Each builds objects with Host.Build and advances time with Run:
 * some test a walker alone in an empty world, others add objects to the Stage_1_2 scene through
 * Level. Assertions then check positions, life, end reasons or component state at fixed times.
 * Most tolerances are ranges around a traced distance, because frames advance in whole steps.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Enemies and paths: the chasing witch, path and ground walkers, the boss, the cave lights.
public class EnemyTests : World
{
    /// <summary>
    /// Makes a broom child of the path object, placed at the path's origin, and gives it a walker
    /// at 100 units a second. The speed is fixed, so a time in seconds times 100 gives the distance
    /// walked.
    /// </summary>
    static PathWalker Walker(GameObject path, PathWalker.Behavior behavior)
    {
        // BroomPatrolAnim is the component whose isLeft() the patrol test reads to see which way
        // the enemy faces.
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
        // The seven points form two cubic curves sharing the point (150, 0). The handles sit
        // evenly on straight lines, so each curve is 150 long, 300 in all, and its parameter runs
        // evenly along it.
        spline.points = new[] { new Vector3(0, 0, 0), new Vector3(50, 0, 0), new Vector3(100, 0, 0), new Vector3(150, 0, 0),
                                new Vector3(150, 50, 0), new Vector3(150, 100, 0), new Vector3(150, 150, 0) };
        return spline;
    }

    [Fact]
    public void Path_walkers_reach_the_end_of_a_spline_or_go_round_a_circle()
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

        // 1.5 s at 100 a second is 150, the length of the first curve, so the walker stands near
        // the corner (1150, 500).
        Run(1.5f);
        Assert.InRange(once.transform.position.x, 1140, 1160);
        Assert.InRange(once.transform.position.y, 495, 510);
        // 4 s in all would be 400, more than the 300 of the spline, so PatrolOnce has stopped
        // exactly on the last point.
        Run(2.5f);
        Assert.Equal(new Vector3(1150, 650, 0), once.transform.position);

        // 4 s at 100 a second is 400 of the 628 round: past the half, at about 229 degrees, still going round.
        float angle = Mathf.Atan2(round.transform.position.y, round.transform.position.x) * Mathf.Rad2Deg + 360;
        // Atan2 gives -180 to 180 degrees. Adding 360 turns the expected -131 into 229, so the
        // range can be checked without wrapping.
        Assert.InRange(angle, 220, 238);
        Run(2.5f);
        angle = Mathf.Atan2(round.transform.position.y, round.transform.position.x) * Mathf.Rad2Deg;
        // 6.5 s is 650, one round of 628 plus 22, which is 22 / 628 * 360, about 12.6 degrees past
        // the start.
        Assert.InRange(angle, 0, 16);
        // The distance from the centre staying at 100 shows the walker keeps to the circle rather
        // than cutting across it.
        Assert.InRange(round.transform.position.magnitude, 99.9f, 100.1f);
    }

    // A walker set to start from the end of a spline that has no curve yet stays at the spline's origin.
    [Fact]
    public void A_walker_starting_from_the_end_of_a_spline_without_curves_stays_at_its_origin()
    {
        PathWalker walker = null;
        Host.Build(() =>
        {
            BezierSpline spline = new GameObject("Path").AddComponent<BezierSpline>();
            spline.transform.position = new Vector3(300, 200, 0);
            // A single point makes no curve, so there is no end to start from; the test checks
            // that the walker stays put and no error is logged.
            spline.points = new[] { new Vector3(0, 0, 0) };
            walker = Walker(spline.gameObject, PathWalker.Behavior.Patrol);
            walker.startFromEnd = true;
        });

        Run(0.5f);
        Assert.Equal(new Vector3(300, 200, 0), walker.transform.position);
        Assert.Equal(0, Host.ErrorCount);
    }

    [Fact]
    public void Patrol_on_an_open_spline_walks_back_from_the_end_and_turns_the_enemy()
    {
        PathWalker walker = null;
        Host.Build(() => walker = Walker(LSpline().gameObject, PathWalker.Behavior.Patrol));

        // At 2.9 s the walker has gone 290 of 300 and has not yet turned.
        Run(2.9f);
        Assert.True(walker.GetComponent<BroomPatrolAnim>().isLeft());
        // By 3.5 s it has reached the end at 3 s and walked back, and the facing has flipped.
        Run(0.6f);
        Assert.False(walker.GetComponent<BroomPatrolAnim>().isLeft());
        // 5 s is 300 out and 200 back, leaving it 100 from the start on the first curve, at (1100,
        // 500).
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
            // The spline has no position set, so the curve starts at the world origin.
            spline.points = new[] { new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(300, 0, 0) };
            walker = Walker(spline.gameObject, PathWalker.Behavior.PatrolOnce);
        });

        // 1.5 s at 100 a second is 150 along the curve. A walker that moved its parameter at an
        // even rate would be at t = 0.5, where 300 t^3 is only 37.5, so the range shows it walks
        // by length.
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
            // Duration is the time in seconds for the whole spline, so both walkers cover it in 2
            // s.
            once.duration = 2;
            pingPong = new GameObject("PingPong").AddComponent<SplineWalker>();
            pingPong.spline = once.spline;
            pingPong.duration = 2;
            pingPong.mode = SplineWalkerMode.PingPong;
        });

        // At 1.5 s the ping-pong walker is 0.75 along, halfway up the second curve, where y is 500
        // + 75 = 575.
        Run(1.5f);
        Assert.InRange(pingPong.transform.position.y, 570, 580);
        // At 3 s the once walker has held its end since 2 s. The ping-pong walker reached the end
        // at 2 s and spent 1 s coming back to 0.5, the corner (1150, 500).
        Run(1.5f);
        Assert.Equal(new Vector3(1150, 650, 0), once.transform.position);
        Assert.InRange(pingPong.transform.position.x, 1145, 1150);
        Assert.InRange(pingPong.transform.position.y, 500, 505);
    }

    [Fact]
    public void Ground_walker_turns_at_a_wall()
    {
        Host.SetLayerName(8, "Ground");
        GroundWalker walker = null;
        Host.Build(() =>
        {
            // The ground box is 100 high and centred 50 below zero, so its top is at y = 0. Layer
            // 8 is the layer the walker's ground mask selects.
            GameObject ground = new GameObject("Ground", typeof(BoxCollider2D)) { layer = 8 };
            ground.GetComponent<BoxCollider2D>().size = new Vector2(2000, 100);
            ground.transform.position = new Vector3(0, -50, 0);
            GameObject wall = new GameObject("Wall", typeof(BoxCollider2D)) { layer = 8 };
            wall.GetComponent<BoxCollider2D>().size = new Vector2(40, 400);
            // The 40-wide wall centred at 200 has its left face at 180; the walker must turn
            // before it.
            wall.transform.position = new Vector3(200, 0, 0);

            GameObject go = new GameObject("GroundWalker", typeof(Animator));
            go.transform.position = new Vector3(0, 20, 0);
            walker = go.AddComponent<GroundWalker>();
            walker.ground = 1 << 8;
            walker.dir = PPhysicSimpleBody.WalkDir.Right;
            walker.speedPixelPerSeconds = 100;
        });

        // Tracks the largest x the walker reaches while the test steps 240 frames.
        float farthest = Highest(() => walker.transform.position.x, 240);

        // The farthest point must lie short of the wall face at 180. After the turn the direction
        // reads Left and the negative x scale mirrors the sprite.
        Assert.InRange(farthest, 140, 180);
        Assert.Equal(PPhysicSimpleBody.WalkDir.Left, walker.dir);
        Assert.True(walker.transform.localScale.x < 0);
        Assert.True(walker.transform.position.x < farthest - 100);
        // The height staying near its start of 20 shows the walker neither sank into the ground
        // nor was lifted while turning.
        Assert.InRange(walker.transform.position.y, 18, 22);
    }

    // A ground walker in the air falls as far in the same time at 30 frames a second as at 60.
    [Fact]
    public void Ground_walker_falls_alike_at_any_frame_rate()
    {
        float[] drops = new float[2];
        for (int i = 0; i < 2; i++)
        {
            GroundWalker walker = null;
            Host.Build(() =>
            {
                walker = new GameObject("GroundWalker", typeof(Animator)).AddComponent<GroundWalker>();
                // The two runs are placed 500 apart so the second walker does not meet the first.
                walker.transform.position = new Vector3(i * 500, 1000, 0);
            });
            // The second argument is the frame step: 60 frames a second in the first run, 30 in
            // the second, both for 0.5 s.
            Run(0.5f, i == 0 ? 1 / 60f : 1 / 30f);
            drops[i] = 1000 - walker.transform.position.y;
        }
        Assert.True(drops[0] > 50);
        // The drop must be real (more than 50) and agree within 10 percent across the two frame
        // rates.
        Assert.InRange(drops[1], drops[0] * 0.9f, drops[0] * 1.1f);
    }

    // A level from the start (example/), with objects added the way its scene would hold them.
    static LevelSession Level(System.Action add)
    {
        // Registers the scenes before loading one. The objects from add are built after the scene,
        // and 0.1 s lets the level start its session before it is read.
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
        // A press and a release at the same point, one frame each, as a tap on the screen.
        Host.SetMouse(new Vector3(100, 650, 0), true);
        Run(1 / 60f);
        Host.SetMouse(new Vector3(100, 650, 0), false);
        Run(1 / 60f);
    }

    // A fire switch at x: when the witch passes it she charges and shoots a fireball at Valnerel.
    static void ShotSwitch(float x)
    {
        // The fireball prefab's collider is a kinematic trigger, so it reaches Valnerel through
        // DetectValnerel instead of by physics pushing.
        GameObject fireball = LevelEnemies.Prefab("Fireball", typeof(CircleCollider2D), typeof(DetectValnerel), typeof(Rigidbody2D), typeof(WitchFireball));
        fireball.GetComponent<CircleCollider2D>().radius = 15;
        fireball.GetComponent<CircleCollider2D>().isTrigger = true;
        fireball.GetComponent<Rigidbody2D>().isKinematic = true;

        // The switch gets the fireball prefab plus a separate charge sprite prefab,
        // projectileLoad.
        WitchSwitchShot shot = new GameObject("WitchSwitchShot").AddComponent<WitchSwitchShot>();
        shot.transform.position = new Vector3(x, 0, 0);
        shot.shootSpeed = 600;
        shot.projectile = fireball;
        shot.projectileLoad = LevelEnemies.Prefab("FireballLoad", typeof(SpriteRenderer));
    }

    // A hide switch at x: hide sends the flying witch into hiding (its hide sound plays), otherwise she comes back (its
    // show sound plays).
    static void HideSwitch(float x, bool hide)
    {
        WitchSwitchHide sw = new GameObject("WitchSwitchHide").AddComponent<WitchSwitchHide>();
        sw.transform.position = new Vector3(x, 0, 0);
        sw.hide = hide;
        // Each sound is a prefab; the switch test finds its "(Clone)" to tell which one played.
        sw.hideSound = LevelEnemies.Prefab("HideSound", typeof(AudioSource));
        sw.showSound = LevelEnemies.Prefab("ShowSound", typeof(AudioSource));
    }

    // The boss: the level's witch takes witchLife hits from the fairies Valnerel knocks into her, then falls, the outro
    // text (on the level's canvas) scrolls and the level is finished.
    static BossWitch Boss(int witchLife)
    {
        // The outro text starts inactive; the boss test expects it active once the boss has
        // fallen.
        GameObject text = new GameObject("OutroText", typeof(RectTransform), typeof(Text));
        text.transform.SetParent(GameObject.Find("Canvas").transform, false);
        text.SetActive(false);

        BossWitch boss = GameObject.Find("Witch").AddComponent<BossWitch>();
        boss.witchLife = witchLife;
        boss.outroText = text.GetComponent<Text>();
        // An empty array gives the boss no hit sounds.
        boss.hitSound = new GameObject[0];
        return boss;
    }

    // A boss fairy at x: touched by Valnerel it flies into the witch and hits her.
    static void BossFairy(float x)
    {
        // The fairy's trigger collider with DetectValnerel lets Valnerel's touch reach BossFairy.
        GameObject go = new GameObject("BossFairy", typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(DetectValnerel));
        go.GetComponent<CircleCollider2D>().radius = 30;
        go.GetComponent<CircleCollider2D>().isTrigger = true;
        // At y = -120 the fairies sit in Valnerel's path.
        go.transform.position = new Vector3(x, -120, 0);
        go.AddComponent<BossFairy>();
    }

    // A cave: it darkens while Valnerel runs from darkFrom to darkTo and lights up again from lightFrom to lightTo.
    static CaveMainLightSwitchOn Cave(float darkFrom, float darkTo, float lightFrom, float lightTo)
    {
        GameObject overlay = new GameObject("LightOverlay", typeof(CameraQuad));
        overlay.GetComponent<MeshRenderer>().material.mainTexture = new Texture2D(4, 4);
        GameObject darker = new GameObject("GlobalDarker", typeof(SpriteRenderer));

        // The dark and light switches share one overlay renderer, quad and darker, so the light
        // switch undoes what the dark switch set.
        CaveMainLightSwitch dark = new GameObject("CaveLightSwitch").AddComponent<CaveMainLightSwitch>();
        dark.lightOverlayRenderer = overlay.GetComponent<MeshRenderer>();
        dark.lightOverlayQuad = overlay.GetComponent<CameraQuad>();
        dark.globalDarker = darker;
        dark.worldXBorder = darkFrom;
        dark.worldXBorderEnd = darkTo;
        dark.swapBGOff = new GameObject[0];
        dark.swapBGOn = new GameObject[0];

        // The light switch is returned, and the cave test reaches the shared objects through its
        // fields.
        CaveMainLightSwitchOn light = new GameObject("CaveLightSwitchOn").AddComponent<CaveMainLightSwitchOn>();
        light.lightOverlayRenderer = dark.lightOverlayRenderer;
        light.lightOverlayQuad = dark.lightOverlayQuad;
        light.globalDarker = darker;
        light.worldXBorder = lightFrom;
        light.worldXBorderEnd = lightTo;
        light.swapBGOff = new GameObject[0];
        light.swapBGOn = new GameObject[0];
        return light;
    }

    [Fact]
    public void The_witch_follows_valnerel_and_kills_him_when_she_overtakes_him()
    {
        LevelSession session = Level(() => Wall(1300));
        Transform valnerel = GameObject.Find("Valnerel").transform, witch = GameObject.Find("Witch").transform;
        ValnerelController controller = valnerel.GetComponent<ValnerelController>();

        // Steps at most 600 frames (10 s) until the witch comes into view at x = 0 or beyond.
        for (int i = 0; i < 600 && witch.position.x < 0; i++) Run(1 / 60f);
        float shownAt = witch.position.x;
        Run(0.5f);
        // More than 150 in 0.5 s means she is chasing at over 300 a second while still behind
        // Valnerel, who has not yet lost a life.
        Assert.True(witch.position.x > shownAt + 150);
        Assert.True(witch.position.x < valnerel.position.x);
        Assert.Equal(2, controller.life);

        // Valnerel is stopped by the wall; she catches up with him.
        for (int i = 0; i < 600 && controller.life > 0; i++) Run(1 / 60f);
        // The wall's left face is at 1280, so Valnerel is stopped just before it, and she has
        // reached him.
        Assert.True(controller.life <= 0);
        Assert.InRange(valnerel.position.x, 1200, 1280);
        Assert.True(witch.position.x > valnerel.position.x - 60);
        Run(0.5f);
        Assert.Equal("DIED", session.endReason);

        // She carries him off, up and out of the view to the left.
        Run(3);
        // ValnerelCaught is spawned from a prefab; its clone is carried more than 400 back to the
        // left and above 200.
        Transform caught = GameObject.Find("ValnerelCaught(Clone)").transform;
        Assert.True(caught.position.x < valnerel.position.x - 400 && caught.position.y > 200);
    }

    [Fact]
    public void Switches_make_the_witch_shoot_at_valnerel_and_hide_until_the_next_one()
    {
        Level(() =>
        {
            // The shot switch at 100 is passed early, and the hide switch at 1500 and show switch
            // at 2200 come later along the run.
            ShotSwitch(100);
            HideSwitch(1500, true);
            HideSwitch(2200, false);
            GameObject bridge = new GameObject("Bridge", typeof(BoxCollider2D));
            bridge.GetComponent<BoxCollider2D>().size = new Vector2(400, 100);
            bridge.transform.position = new Vector3(1700, -180, 0);
        });
        Transform valnerel = GameObject.Find("Valnerel").transform, witch = GameObject.Find("Witch").transform;
        ValnerelController controller = valnerel.GetComponent<ValnerelController>();

        // Shown past the shot switch, she charges and shoots; the fireball flies into Valnerel ahead of her.
        for (int i = 0; i < 600 && controller.life == 2; i++) Run(1 / 60f);
        // The loop ends on the first lost life, which must come from the fireball, since she is
        // still over 300 behind.
        Assert.Equal(1, controller.life);
        Assert.InRange(Object.FindObjectOfType<WitchFireball>().transform.position.x, valnerel.position.x - 60, valnerel.position.x + 30);
        Assert.True(witch.position.x < valnerel.position.x - 300);

        // She hid at the first hide switch and comes back at the next one.
        Assert.NotNull(GameObject.Find("HideSound(Clone)"));
        Assert.Null(GameObject.Find("ShowSound(Clone)"));
        // Steps up to 300 frames (5 s) until the show sound plays, then checks she reappears just
        // past the switch at 2200.
        for (int i = 0; i < 300 && GameObject.Find("ShowSound(Clone)") == null; i++) Run(1 / 60f);
        Assert.NotNull(GameObject.Find("ShowSound(Clone)"));
        Assert.InRange(witch.position.x, 2200, 2230);
    }

    // A switch object holding both a fire and a hide switch is fired once: each message reaches the observer once.
    [Fact]
    public void A_switch_with_fire_and_hide_parts_is_fired_once()
    {
        SwitchCount count = null;
        Host.Build(() =>
        {
            // At x = -10 the switch lies behind the start, so it is passed at once.
            new GameObject("Switch", typeof(WitchSwitchShot), typeof(WitchSwitchHide)).transform.position = new Vector3(-10, 0, 0);
            count = new GameObject("Observer", typeof(WitchSwitchObserver), typeof(SwitchCount)).GetComponent<SwitchCount>();
        });

        // One fire message and one hide message, even though one object carries both switch
        // components.
        Run(0.2f);
        Assert.Equal(1, count.fired);
        Assert.Equal(1, count.hidden);
    }

    /// <summary>
    /// Counts the two messages the observer passes on; the method names must match the ones sent,
    /// or nothing is counted.
    /// </summary>
    class SwitchCount : MonoBehaviour
    {
        public int fired, hidden;
        void onSwitchFire(WitchSwitchShot shot) { fired++; }
        void onSwitchHide(WitchSwitchHide hide) { hidden++; }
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
            // An activation border of 5000 lies out of reach, so only the child trigger can wake
            // the attacker.
            attacker.activationBorder = 5000;
            GameObject trigger = new GameObject("Activation", typeof(BoxCollider2D), typeof(DetectValnerel), typeof(BackgroundAttackerActivation));
            trigger.GetComponent<BoxCollider2D>().size = new Vector2(20, 400);
            trigger.GetComponent<BoxCollider2D>().isTrigger = true;
            trigger.transform.SetParent(go.transform, false);
            // The trigger's local offset puts it at world x = 700, ahead of the attacker at 300.
            trigger.transform.localPosition = new Vector3(400, -100, 0);
        });
        Transform valnerel = GameObject.Find("Valnerel").transform;

        // Steps until Valnerel has passed the trigger at 700.
        for (int i = 0; i < 600 && valnerel.position.x < 740; i++) Run(1 / 60f);
        // Once awake the attacker has grown to about 0.72 and stays more than 300 behind Valnerel.
        Assert.InRange(attacker.transform.localScale.x, 0.69f, 0.75f);
        Assert.True(attacker.transform.position.x < valnerel.position.x - 300);
    }

    [Fact]
    public void The_boss_fairies_hits_empty_the_boss_bar_and_finish_the_level()
    {
        BossWitch boss = null;
        LevelSession session = Level(() =>
        {
            boss = Boss(3);
            // Three fairies for a boss with three lives: each knocked-in fairy costs her one.
            foreach (float x in new[] { 450f, 550f, 700f }) BossFairy(x);
        });
        Transform bar = GameObject.Find("ProgressPanel").transform;

        // After 3 s no fairy has been used up, and the bar still reads 100%.
        Run(3);
        Assert.Equal(3, Object.FindObjectsOfType<BossFairy>().Length);
        Assert.Equal("100%", bar.Find("Text").GetComponent<Text>().text);
        // By 8 s all three have hit her, the level counts as 100% finished and her chasing AI is
        // switched off.
        Run(5);
        Assert.Empty(Object.FindObjectsOfType<BossFairy>());
        Assert.Equal(100, session.getLevelFinishPercentAsInt());
        Assert.False(boss.GetComponent<WitchAi>().enabled);

        // The outro text scrolls; a tap speeds it up, a second one ends it.
        Run(2);
        // The bar falls to 0% while the outro scrolls, and the session is not yet ended.
        Assert.Equal("0%", bar.Find("Text").GetComponent<Text>().text);
        Assert.True(boss.outroText.gameObject.activeSelf);
        Assert.Equal("UNKNOWN", session.endReason);
        // The first tap speeds the text up and the second ends it, which finishes the session.
        Tap();
        Tap();
        Run(0.5f);
        Assert.Equal("FINISHED", session.endReason);
    }

    // A collected cave fairy follows Valnerel 100 above him; her bob stays within its 3 units and does not build up.
    [Fact]
    public void A_cave_fairy_bobs_around_her_place_above_valnerel_without_drifting()
    {
        CaveFairy fairy = null;
        Level(() =>
        {
            Wall(700);
            GameObject go = new GameObject("CaveFairy", typeof(CircleCollider2D));
            // The fairy starts 100 above Valnerel's centre at the start, its place once collected.
            go.transform.position = new Vector3(LevelScene.StartX, LevelScene.GroundTop + LevelScene.ValnerelRadius + 100, 0);
            new GameObject("Particles", typeof(ParticleSystem)).transform.SetParent(go.transform, false);
            fairy = go.AddComponent<CaveFairy>();
            fairy.caveLight = new GameObject("CaveLight");
            // A light-off border of 5000 lies out of reach, so the cave light stays in play
            // throughout the test.
            fairy.lightOffBorder = 5000;
        });
        Transform valnerel = GameObject.Find("Valnerel").transform;
        // Calls the collect handler directly instead of waiting for a touch.
        fairy.collisionWithValnerelObject(valnerel.gameObject);

        // The largest gap between her height and her place over 240 frames: at least 1 shows she
        // bobs, at most 6 shows the bob does not pile up.
        float farthest = Highest(() => Mathf.Abs(fairy.transform.position.y - (valnerel.position.y + 100)), 240);
        Assert.InRange(farthest, 1, 6);
    }

    [Fact]
    public void A_cave_light_switch_turns_the_light_back_on()
    {
        CaveMainLightSwitchOn light = null;
        Level(() =>
        {
            // Dark from 300 to 450, light again from 500 to 800; the wall-free run carries
            // Valnerel through both.
            light = Cave(300, 450, 500, 800);
            // A darker scale of 2 is the size the light switch must keep while fading.
            light.globalDarker.transform.localScale = new Vector3(2, 2, 1);
        });
        Transform valnerel = GameObject.Find("Valnerel").transform;
        Material overlay = light.lightOverlayRenderer.sharedMaterial;

        // At 480, past the dark switch and before the light one, the overlay is opaque and the
        // darker is off.
        for (int i = 0; i < 600 && valnerel.position.x < 480; i++) Run(1 / 60f);
        Assert.Equal(1, overlay.color.a);
        Assert.False(light.globalDarker.activeSelf);

        float scaleNearEnd = 0;
        for (int i = 0; i < 600 && valnerel.position.x < 800; i++)
        {
            Run(1 / 60f);
            // Keeps the darker's scale from the last frame between 720 and 800, late in the light
            // switch's stretch.
            if (valnerel.position.x > 720 && valnerel.position.x < 800) scaleNearEnd = light.globalDarker.transform.localScale.x;
        }
        // The scale stays near the 2 set at build time instead of being reset.
        Assert.InRange(scaleNearEnd, 1.8f, 2.3f);
        Run(0.1f);
        // Shortly after 800 the overlay has faded almost clear and its quad is switched off.
        Assert.True(overlay.color.a < 0.2f);
        Assert.False(light.lightOverlayQuad.enabled);
        Assert.False(light.globalDarker.activeSelf);
    }
}
