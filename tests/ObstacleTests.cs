/*
 * Builds obstacles into a running level inside Host.Build, lets the Valnerel object move through
 * them while frames, taps and swipes are fed in, then checks positions, tilts, kinematic flags and
 * enabled states. The constructor picks game option 0, registers the scenes, creates a GameCore,
 * starts level 1 2 and runs two frames, so every test begins inside a loaded level. Box is the
 * common way to give obstacles a sized BoxCollider2D plus the components under test. Most tests
 * end by requiring Host.ErrorCount to be zero, so an error logged by any component fails them.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Obstacles, platforms and lazy activation added to the level scene Stage_1_2 of example/LevelScene.cs
// (ground top at y = -150 up to the step at 900, the gap at 1600..1760), with the inspector fields their code binds.
// Falling bodies get a gravity scale, as the level's pixel-sized world would need.
public class ObstacleTests : World
{
    const float Top = LevelScene.GroundTop;

    public ObstacleTests()
    {
        // The option index is set before startLevel, so the level starts with option 0.
        LevelScene.OptionFolder().selectedGameOptionIndex = 0;
        Scenes.Register();
        GameCore core = null;
        // The object is created inside Host.Build, and the lambda hands the component out through
        // core.
        Host.Build(() => core = new GameObject("GameCore").AddComponent<GameCore>());
        core.startLevel(1, 2, true);
        Run(2 / 60f);
    }

    /// <summary>
    /// Looked up on every use instead of cached.
    /// </summary>
    static Transform Valnerel { get { return GameObject.Find("Valnerel").transform; } }

    static GameObject Box(string name, float x, float y, float w, float h, bool trigger, params System.Type[] types)
    {
        // BoxCollider2D comes first, then the requested types are added in the order given.
        GameObject go = new GameObject(name, new[] { typeof(BoxCollider2D) }.Concat(types).ToArray());
        go.transform.position = new Vector3(x, y, 0);
        go.GetComponent<BoxCollider2D>().size = new Vector2(w, h);
        go.GetComponent<BoxCollider2D>().isTrigger = trigger;
        return go;
    }

    static Sprite Sprite(int w, int h, float pivotY = 0.5f)
    {
        // Pixels per unit is 1, so a w×h sprite is w×h world units; the pivot is centred in x, and
        // pivotY 0 puts it on the bottom edge.
        return UnityEngine.Sprite.Create(new Texture2D(w, h), new Rect(0, 0, w, h), new Vector2(0.5f, pivotY), 1);
    }

    /// <summary>
    /// Turns eulerAngles.z (0..360) into -180..180, so a slight clockwise tilt of 350 reads as -10.
    /// </summary>
    static float Tilt(Transform t) { float z = t.eulerAngles.z; return z > 180 ? z - 360 : z; }

    [Fact]
    public void A_mushroom_bumps_valnerel_up_and_a_trigger_grows_a_sizer()
    {
        Transform trunk = null;
        Host.Build(() =>
        {
            MushBump bump = new GameObject("MushBump", typeof(MushBump)).GetComponent<MushBump>();
            bump.transform.position = new Vector3(700, Top, 0);
            // A fixed 60° launch direction instead of one chosen at run time.
            bump.directionMode = MushBump.DirectionMode.Fixed;
            bump.fixedDirection = 60;
            // The head collider sits on top of the bump and is reparented with its world position
            // kept.
            Box("head", 700, Top + 15, 80, 30, false, typeof(MushBumpHead)).transform.SetParent(bump.transform, true);

            // The sizer is a trigger at x 1200 whose children are 20×100 sprites with a bottom
            // pivot.
            GameObject sizer = Box("Sizer", 1200, Top + 30, 60, 60, true);
            foreach (string part in new[] { "trunk", "head" })
            {
                GameObject child = new GameObject(part, typeof(SpriteRenderer));
                child.GetComponent<SpriteRenderer>().sprite = Sprite(20, 100, 0);
                child.transform.SetParent(sizer.transform, false);
            }
            trunk = sizer.transform.Find("trunk");
            // The trunk starts at half height, 50 px, and the head sits 50 above the sizer's
            // origin, on top of it.
            trunk.localScale = new Vector3(1, 0.5f, 1);
            sizer.transform.Find("head").localPosition = new Vector3(0, 50, 0);
            sizer.AddComponent<MushroomSizer>().endSize = 2;
            // This tall trigger at x 500 spans any y Valnerel can have there, and activates the
            // sizer when he crosses it.
            GameObject trigger = Box("Trigger", 500, 0, 20, 600, true, typeof(DetectValnerel), typeof(GameTriggerEvent));
            trigger.GetComponent<GameTriggerEvent>().type = GameTriggerEvent.GameTrigger.TriggerActivate;
            trigger.GetComponent<GameTriggerEvent>().triggerReceiver = new[] { sizer };
        });
        float ground = Valnerel.position.y;
        RunUntil(() => Valnerel.position.x > 600, 8);
        // endSize 2 doubles the trunk: the sizer at Top+30 plus 100 px × 2 puts the head at
        // Top+30+200 = Top+230.
        Assert.Equal(2, trunk.localScale.y, 3);
        Assert.Equal(Top + 230, trunk.parent.Find("head").position.y, 1);

        float top = Highest(() => Valnerel.position.y, 60);
        // The peak Highest reads over 60 frames must clear the ground height by more than 50,
        // proving the bump launched him.
        Assert.True(top > ground + 50);
        Assert.Equal(0, Host.ErrorCount);
    }

    // A bobbing drop platform without a touch sound stops bobbing and drops; a platform over the gap carries him.
    [Fact]
    public void Platforms_drop_under_valnerel_and_carry_him_along()
    {
        DropPlatform drop = null;
        Host.Build(() =>
        {
            // The platform spans x 500..800; it is kinematic until it drops, and gravity 100 makes
            // it fall quickly at this pixel scale.
            drop = Box("Drop", 650, Top + 10, 300, 20, false, typeof(DropPlatform)).GetComponent<DropPlatform>();
            drop.GetComponent<Rigidbody2D>().isKinematic = true;
            drop.GetComponent<Rigidbody2D>().gravityScale = 100;
            drop.elevating = true;
            drop.dropAfterTime = 0.3f;
            // The mover sits over the gap at 1600..1760, is started by InitOnValnerelBorder at
            // border 150, and moves at 100 px/s.
            MovePlattform mover = Box("Mover", 1690, Top + 10, 200, 20, false, typeof(DetectValnerel), typeof(InitOnValnerelBorder), typeof(MovePlattform)).GetComponent<MovePlattform>();
            mover.GetComponent<InitOnValnerelBorder>().border = 150;
            mover.SpeedPixelPerSecond = 100;
        });
        RunUntil(() => Valnerel.position.x > 850, 8);
        Assert.False(drop.GetComponent<Rigidbody2D>().isKinematic);
        // By the time he passes 850 the platform has been released and has fallen more than 100 px
        // below the ground top.
        Assert.True(drop.transform.position.y < Top - 100);

        RunUntil(() => Valnerel.position.x > 1400, 8);
        float x = Valnerel.position.x;
        Run(0.25f);
        // Distance covered in 0.25 s on plain ground, used as the baseline.
        float onGround = Valnerel.position.x - x;
        RunUntil(() => Valnerel.position.x > 1700, 3);
        x = Valnerel.position.x;
        Run(0.25f);
        // At 100 px/s the mover adds about 25 px in 0.25 s; asking for 15 more than the baseline
        // leaves room for timing.
        Assert.True(Valnerel.position.x - x > onGround + 15);
        Assert.Equal(0, Host.ErrorCount);
    }

    // A wall whose trigger reaches out before its solid pieces: a tap on it blows the pieces away, contact drops them.
    static GameObject Wall(float x, bool onTap)
    {
        // The trigger spans x-100..x+20 and Top..Top+160, while the pieces span x-20..x+20, so the
        // trigger reaches 80 px further left; tap and contact breaking are set as opposites.
        GameObject wall = Box("Wall", x - 40, Top + 80, 120, 160, true, typeof(DetectValnerel), typeof(TouchListener), typeof(BreakWall));
        wall.GetComponent<BreakWall>().breakeOnTap = onTap;
        wall.GetComponent<BreakWall>().breakeOnCollision = !onTap;
        wall.GetComponent<BreakWall>().useExplosion = true;
        for (int i = 0; i < 4; i++)
        {
            // Four 40 px pieces stacked from Top+20 to Top+140 fill the wall's 160 px height, and
            // stay kinematic until the wall breaks.
            GameObject piece = Box("Piece", x, Top + 20 + i * 40, 40, 40, false, typeof(Rigidbody2D));
            piece.transform.SetParent(wall.transform, true);
            piece.GetComponent<Rigidbody2D>().isKinematic = true;
            piece.GetComponent<Rigidbody2D>().gravityScale = 100;
        }
        return wall;
    }

    [Fact]
    public void Break_walls_break_on_a_tap_and_on_contact()
    {
        GameObject tapWall = null, runWall = null;
        Host.Build(() => { runWall = Wall(700, false); tapWall = Wall(1000, true); });
        RunUntil(() => Valnerel.position.x > 400, 8);
        // The tap aims at the centre of the right-hand wall, inside its trigger.
        Vector2 tap = Camera.main.WorldToScreenPoint(new Vector3(1000, Top + 60, 0));
        Host.SetMouse(tap, true);
        Run(1 / 60f);
        Host.SetMouse(tap, false);
        Run(0.1f);
        Rigidbody2D[] pieces = tapWall.GetComponentsInChildren<Rigidbody2D>();
        Assert.All(pieces, p => Assert.False(p.isKinematic));
        // The top piece started centred at Top+140, so being above it shows the explosion threw it
        // upward.
        Assert.True(pieces.Last().transform.position.y > Top + 140);
        // The contact wall is still whole because he has not reached it yet.
        Assert.All(runWall.GetComponentsInChildren<Rigidbody2D>(), p => Assert.True(p.isKinematic));

        RunUntil(() => Valnerel.position.x > 800, 3);
        Assert.All(runWall.GetComponentsInChildren<Rigidbody2D>(), p => Assert.False(p.isKinematic));
        // Passing 800 shows the contact wall broke and did not stop him.
        Assert.True(Valnerel.position.x > 800);
        Assert.Equal(0, Host.ErrorCount);
    }

    [Fact]
    public void A_seesaw_tips_towards_valnerel()
    {
        Transform seesaw = null;
        Host.Build(() =>
        {
            // The sprite matches the 300×20 collider, centred at x 700.
            GameObject go = Box("Seesaw", 700, Top + 10, 300, 20, false, typeof(SpriteRenderer), typeof(DetectValnerel), typeof(ObstacleSeesaw));
            go.GetComponent<SpriteRenderer>().sprite = Sprite(300, 20);
            seesaw = go.transform;
        });
        RunUntil(() => Valnerel.position.x > 690, 8);
        // With him near the middle it tilts more than 10° counter-clockwise, then over the next
        // second it has to swing below -3°.
        Assert.True(Tilt(seesaw) > 10);
        float least = 0;
        for (int i = 0; i < 60; i++) { Run(1 / 60f); least = Mathf.Min(least, Tilt(seesaw)); }
        Assert.True(least < -3);
        Assert.Equal(0, Host.ErrorCount);
    }

    [Fact]
    public void A_falling_block_stops_on_a_magic_line_and_rises()
    {
        ObstacleFallDownBlock block = null;
        Host.Build(() =>
        {
            // Kinematic trigger block at y 150, started 600 px ahead of him, falling 250 and
            // resting 0.5 s.
            block = Box("Block", 900, 150, 60, 40, true, typeof(Rigidbody2D), typeof(InitOnValnerelBorder), typeof(ObstacleFallDownBlock)).GetComponent<ObstacleFallDownBlock>();
            block.GetComponent<Rigidbody2D>().isKinematic = true;
            block.GetComponent<InitOnValnerelBorder>().border = 600;
            block.distance = 250;
            block.restTime = 0.5f;
        });
        RunUntil(() => Valnerel.position.x > 250, 8);
        Vector2 a = Camera.main.WorldToScreenPoint(new Vector3(820, 0, 0)), b = Camera.main.WorldToScreenPoint(new Vector3(980, 0, 0));
        // Thirteen mouse-down samples across screen points for world x 820..980, drawing a line
        // under the block.
        for (int i = 0; i <= 12; i++) { Host.SetMouse(a + (b - a) * (i / 12f), true); Run(1 / 60f); }
        Host.SetMouse(b, false);
        float lowest = 150, after = 0;
        for (int i = 0; i < 180; i++)
        {
            Run(1 / 60f);
            lowest = Mathf.Min(lowest, block.transform.position.y);
            // Tracking of the highest y starts once the block has dipped below 40, so after
            // measures only the rise back.
            if (lowest < 40) after = Mathf.Max(after, block.transform.position.y);
        }
        Assert.InRange(lowest, 5, 40);
        // Within 180 frames (3 s) the block stopped between 5 and 40 and returned to its start
        // height of 150.
        Assert.Equal(150, after, 1);
        Assert.Equal(0, Host.ErrorCount);
    }

    // A falling block, an up-down, a moving and a rotating obstacle rest where their moves end, not where the last drawn frame of the move left them.
    [Fact]
    public void Moving_obstacles_rest_at_the_ends_of_their_moves()
    {
        ObstacleFallDownBlock block = null;
        ObstacleUpDown upDown = null;
        ObstacleMove move = null;
        ObstacleRotate rotate = null;
        // Build only after TimeEx.gameScale turns positive.
        RunUntil(() => TimeEx.gameScale > 0, 8);
        Host.Build(() =>
        {
            block = Box("Block", 3000, 150, 60, 40, true, typeof(ObstacleFallDownBlock)).GetComponent<ObstacleFallDownBlock>();
            block.distance = 100;
            block.moveDownTime = 0.5f;
            block.restTime = 0.5f;
            upDown = new GameObject("UpDown", typeof(ObstacleUpDown)).GetComponent<ObstacleUpDown>();
            upDown.transform.position = new Vector3(3200, 0, 0);
            upDown.distance = 100;
            upDown.moveATime = 0.5f;
            upDown.restTime = 0.5f;
            upDown.easeFunctionA = Interpolate.EaseType.EaseInExpo;
            move = new GameObject("Move", typeof(ObstacleMove)).GetComponent<ObstacleMove>();
            move.transform.position = new Vector3(3400, 0, 0);
            move.distances = new float[] { 100 };
            move.direction = 90;
            move.moveTime = 0.5f;
            move.restTime = 0.5f;
            move.easeFunction = Interpolate.EaseType.EaseInExpo;
            rotate = new GameObject("Rotate", typeof(ObstacleRotate)).GetComponent<ObstacleRotate>();
            rotate.transform.position = new Vector3(3600, 0, 0);
            rotate.rotations = new float[] { 90 };
            rotate.rotateTime = 0.5f;
            rotate.restTime = 0.5f;
            rotate.easeFunctionA = Interpolate.EaseType.EaseInExpo;
        });
        // 0.6 s is past every 0.5 s move but before its 0.5 s rest ends: block 150−100 = 50,
        // up-down 0+100, move at 90° straight up to 100, rotate at 90°.
        Run(0.6f);
        Assert.Equal(50, block.transform.position.y, 2);
        Assert.Equal(100, upDown.transform.position.y, 2);
        Assert.Equal(100, move.transform.position.y, 2);
        Assert.Equal(90, Tilt(rotate.transform), 2);
        Assert.Equal(0, Host.ErrorCount);
    }

    // An object in the wait queue sleeps (its SleepTillOnRender dropped) until the camera comes near it.
    // OnInitDeinit, started by its own OnInit, stops the object it names.
    [Fact]
    public void Queued_objects_wake_when_the_camera_nears_and_an_init_deinits_another()
    {
        ObstacleUpDown queued = null, swinger = null;
        Host.Build(() =>
        {
            // Only queued carries the sleep and wait components; swinger is a plain up-down
            // obstacle at the same spot, for comparison.
            queued = new GameObject("Queued", typeof(SpriteRenderer), typeof(SleepTillOnRender), typeof(WaitForValnerelElement), typeof(ObstacleUpDown)).GetComponent<ObstacleUpDown>();
            swinger = new GameObject("Swinger", typeof(ObstacleUpDown)).GetComponent<ObstacleUpDown>();
            foreach (ObstacleUpDown o in new[] { queued, swinger })
            {
                o.transform.position = new Vector3(1400, 0, 0);
                o.distance = 50;
            }
            GameObject stopper = new GameObject("Stopper", typeof(InitOnValnerelBorder), typeof(OnInitDeinit));
            stopper.transform.position = new Vector3(900, 0, 0);
            stopper.GetComponent<OnInitDeinit>().objectToDeinit = swinger.gameObject;
            // The stopper starts once he is within 300 of x 900, and then deinits swinger.
            stopper.GetComponent<InitOnValnerelBorder>().border = 300;
        });
        RunUntil(() => Valnerel.position.x > 300, 8);
        Assert.False(queued.enabled);
        // At x 300 queued is still disabled while swinger has already moved.
        Assert.True(swinger.transform.position.y > 0);

        RunUntil(() => swinger.inited == false, 5);
        float y = swinger.transform.position.y;
        Camera cam = Camera.main;
        RunUntil(() => queued.enabled, 8);
        // Camera x plus aspect × orthographicSize is the right edge of the view; queued wakes when
        // that edge is 80–100 px short of its x of 1400.
        Assert.InRange(cam.transform.position.x + cam.aspect * cam.orthographicSize, 1300, 1320);
        Run(0.5f);
        Assert.True(queued.transform.position.y > 0);
        // Swinger keeps the height it had when it was deinited.
        Assert.Equal(y, swinger.transform.position.y);
        Assert.Equal(0, Host.ErrorCount);
    }

    // A jumping obstacle hops as high at 30 frames a second as at 60.
    [Fact]
    public void A_jumping_obstacle_hops_as_high_at_any_frame_rate()
    {
        // Wait until game time runs.
        RunUntil(() => TimeEx.gameScale > 0, 8);
        float[] peaks = new float[2];
        for (int i = 0; i < 2; i++)
        {
            ObstacleJumpingThing hopper = null;
            Host.Build(() =>
            {
                hopper = new GameObject("Hopper").AddComponent<ObstacleJumpingThing>();
                // Each pass makes a fresh hopper 500 px further right at y 1000, and the peak is
                // measured relative to 1000.
                hopper.transform.position = new Vector3(i * 500, 1000, 0);
            });
            int framesPerSecond = i == 0 ? 60 : 30;
            // 90 frames at 1/60 s and 45 frames at 1/30 s both cover 1.5 s, so only the step size
            // differs.
            peaks[i] = Highest(() => hopper.transform.position.y - 1000, framesPerSecond * 3 / 2, 1f / framesPerSecond);
        }
        Assert.True(peaks[0] > 100);
        // The 30 fps peak must be within 10 % of the 60 fps peak.
        Assert.InRange(peaks[1], peaks[0] * 0.9f, peaks[0] * 1.1f);
    }
}
