// The level scenes Stage_1_1..Stage_1_18 and Bonus_1_1..Bonus_1_3. They share one builder that lays out, from a few
// numbers per level, the objects a level scene holds with the inspector fields its scripts bind (blank placeholder
// art): the level core with the options hub, ground with a step and a gap, Valnerel, the camera, a background, the magic
// wand and its line prefab, the fairy, a witch, bonuses, a power-up, the finish line, the music; then the level's GUI.
// World units are pixels: the ground's top is at y = -150, the abyss below y = -200 (PPhysics.AbyssPosition).
using UnityEngine;

public static class LevelScene
{
    public const float GroundTop = -150, StartX = 200, StepHeight = 20, ValnerelRadius = 30;
    // Bonuses, the power-up and the finish line lie on their own layer: Valnerel touches them, the witch's and the
    // tutorial's ground scans pass through them.
    public const int ValnerelLayer = 8, MagicPathLayer = 9, ItemLayer = 10;

    // One level's numbers: where the step and the gap are, how wide the gap is, where the finish is, how many bonuses
    // lie before it, which power-up (0 speed, 1 resize, 2 frog jump, -1 none) waits where.
    public struct Numbers
    {
        public float stepX, gapX, gapWidth, finishX, powerUpX;
        public int bonuses, powerUp;
    }

    public static Numbers ForStage(int level)
    {
        // Level 1 is the tutorial: its sections bring their own obstacles, bonuses and finish line, so it is all ground.
        if (level == 1)
            return new Numbers { stepX = 900, gapX = 100000, gapWidth = 0, finishX = 100000, bonuses = 0, powerUp = -1 };
        return new Numbers { stepX = 900, gapX = 1600, gapWidth = 150 + 5 * level, finishX = 3000 + 150 * level, powerUpX = 2400, bonuses = 3 + level / 6, powerUp = level % 3 };
    }

    public static Numbers ForBonus(int level)
    {
        return new Numbers { stepX = 700, gapX = 1400, gapWidth = 200, finishX = 4000, powerUpX = 2200, bonuses = 8, powerUp = level % 3 };
    }

    public static void Register()
    {
        for (int i = 1; i <= 18; i++)
        {
            Numbers n = ForStage(i);
            Host.RegisterScene("Stage_1_" + i, () => Build(n));
        }
        for (int i = 1; i <= 3; i++)
        {
            Numbers n = ForBonus(i);
            Host.RegisterScene("Bonus_1_" + i, () => Build(n));
        }
    }

    // The option sets a level may run with; an asset, so the debug switcher's choice holds when the level reloads.
    static GameOptionFolder optionFolder;

    public static GameOptionFolder OptionFolder()
    {
        if (optionFolder == null)
        {
            optionFolder = new GameOptionFolder();
            GameOptionSet unlimited = new GameOptionSet();
            unlimited.name = "Unlimited paths";
            GameOptionSet limited = new GameOptionSet();
            limited.name = "Limited paths";
            limited.LimitMagicPaths = true;
            limited.MagicRecoverPerSecond = 0; // the paths left do not come back
            optionFolder.availableOptionSets.Add(unlimited);
            optionFolder.availableOptionSets.Add(limited);
        }
        return optionFolder;
    }

    public static void Build(Numbers n)
    {
        Host.SetLayerName(ValnerelLayer, "Valnerel");
        Host.SetLayerName(MagicPathLayer, "MagicPath");
        Host.SetLayerName(ItemLayer, "Items");
        LayerMask ground = 1 << 0;

        new GameObject("PPhysics", typeof(PPhysics));
        new GameObject("TouchDetection", typeof(TouchDetection));

        // Ground: up to the gap, with a step up at stepX, then on past the finish.
        Ground("Ground", -100, n.stepX, GroundTop);
        Ground("GroundStep", n.stepX, n.gapX, GroundTop + StepHeight);
        Ground("GroundAfterGap", n.gapX + n.gapWidth, n.finishX + 1500, GroundTop + StepHeight);

        // Valnerel: the hero's physics circle stands on the ground; his rays see the ground and magic paths, not himself.
        GameObject valnerel = new GameObject("Valnerel", typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(ValnerelController));
        valnerel.layer = ValnerelLayer;
        valnerel.transform.position = new Vector3(StartX, GroundTop + ValnerelRadius, 0);
        valnerel.GetComponent<CircleCollider2D>().radius = ValnerelRadius;
        valnerel.GetComponent<PPhysicBody>().collisionMask = ground | (1 << MagicPathLayer) | (1 << ItemLayer);
        // Up to full run speed within half a second, so the witch (who flies at run speed) stays behind.
        valnerel.GetComponent<PPhysicController>().acceleration = 600;
        ValnerelController controller = valnerel.GetComponent<ValnerelController>();
        controller.magicPathLayerMask = 1 << MagicPathLayer;
        GameObject corpse = LevelEnemies.Prefab("ValnerelCorpse", typeof(SpriteRenderer), typeof(ValnerelDiePhysic));
        corpse.GetComponent<ValnerelDiePhysic>().groundMask = ground;
        controller.deadValnerel = corpse;

        GameObject camera = new GameObject("Main Camera", typeof(Camera));
        camera.tag = "MainCamera";
        MainCamera follow = camera.AddComponent<MainCamera>();
        follow.followObject = valnerel;
        follow.bottomLine = -(int)MainCamera.referenceOrhtographicSize;
        // Valnerel a little left of the middle: with the option sets' 0.5 the chasing witch's catch-up line lies ahead of
        // him and she overtakes him even at full speed.
        follow.doOverwriteDistanceFactor = true;
        follow.overwriteDistanceFactor = 0.25f;

        // Background: a sky filling the view, a scrolling texture, and a parallax layer of tiles that repeat.
        new GameObject("Sky", typeof(SpriteRenderer), typeof(FilledBackground)).GetComponent<SpriteRenderer>().sprite = Blank();
        new GameObject("Clouds", typeof(MeshFilter), typeof(MeshRenderer), typeof(TextureScroller));
        GameObject hills = new GameObject("Hills", typeof(LayerMover));
        hills.GetComponent<LayerMover>().scrollFactor = 0.5f;
        for (int i = 0; i < 4; i++)
        {
            GameObject hill = new GameObject("Hill", typeof(SpriteRenderer), typeof(RepeatGround));
            hill.transform.SetParent(hills.transform, false);
            hill.transform.position = new Vector3(i * 500, GroundTop + 100, 0);
        }

        // The wand turns swipes into magic lines (TouchListener registers it with the touch detection).
        GameObject line = LevelEnemies.Prefab("MagicLine", typeof(MeshFilter), typeof(MeshRenderer), typeof(EdgeCollider2D), typeof(MagicLine));
        line.tag = "MagicWay";
        line.layer = MagicPathLayer;
        foreach (string cap in new[] { "EndCap", "StartCap" })
            new GameObject(cap, typeof(SpriteRenderer)).transform.SetParent(line.transform, false);
        GameObject wand = new GameObject("MagicWand", typeof(MagicWand), typeof(TouchListener));
        wand.GetComponent<MagicWand>().magicLinePrefab = line;

        GameObject fairy = new GameObject("Fairy", typeof(SpriteRenderer), typeof(Animator));
        fairy.transform.position = valnerel.transform.position + new Vector3(0, 80, 0);
        FairyMovement movement = fairy.AddComponent<FairyMovement>();
        movement.friend = valnerel;
        movement.followSpeed = 50;
        movement.heightOffset = 80;
        movement.xRadius = 30;
        movement.yRadius = 15;
        FairyAnim anim = fairy.AddComponent<FairyAnim>();
        anim.weldingParticlePrefab = LevelEnemies.Prefab("WeldingParticles", typeof(ParticleSystem));
        anim.weldingTailParticlePrefab = LevelEnemies.Prefab("WeldingTailParticles", typeof(ParticleSystem));

        // The level core object carries the options hub, the session and its helpers.
        GameObject core = new GameObject("LevelCore");
        GlobalGameOptions options = core.AddComponent<GlobalGameOptions>();
        options.MainCharacter = valnerel;
        options.Fairy = fairy;
        options.gameOptionFolder = OptionFolder();
        core.AddComponent<LevelCore>();
        core.AddComponent<LevelStats>();
        LevelInit init = core.AddComponent<LevelInit>();
        GameObject marker = LevelEnemies.Prefab("FarestGameMarker", typeof(SpriteRenderer), typeof(ValnerelCorps));
        marker.GetComponent<ValnerelCorps>().groundMask = ground;
        marker.GetComponent<ValnerelCorps>().ghost = Blank();
        init.FarestGameMarker = marker;

        LevelEnemies.Witch(100, StartX + 200, ground);

        // Bonuses spread between the start and the finish, clear of the gap; the power-up after it; the finish line.
        for (int i = 0; i < n.bonuses; i++)
        {
            float x = StartX + 300 + i * (n.finishX - StartX - 400) / n.bonuses;
            if (x > n.gapX - 60 && x < n.gapX + n.gapWidth + 60) x = n.gapX + n.gapWidth + 80;
            GameObject bonus = new GameObject("Bonus", typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(Bonus));
            bonus.layer = ItemLayer;
            bonus.transform.position = new Vector3(x, GroundTop + StepHeight + 40, 0);
            bonus.GetComponent<CircleCollider2D>().radius = 20;
            bonus.GetComponent<CircleCollider2D>().isTrigger = true;
        }
        if (n.powerUp >= 0) PowerUp(n.powerUp, new Vector3(n.powerUpX, GroundTop + StepHeight + 40, 0));

        GameObject finish = new GameObject("Finishline", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Finishline));
        finish.layer = ItemLayer;
        finish.transform.position = new Vector3(n.finishX, 0, 0);
        finish.GetComponent<BoxCollider2D>().size = new Vector2(40, 1000);
        finish.GetComponent<BoxCollider2D>().isTrigger = true;

        // The level's music on the shared music object.
        if (Resources.Load("MusicManagerPref") == null)
        {
            Transform assets = new GameObject("Resources").transform;
            assets.gameObject.SetActive(false);
            Object.DontDestroyOnLoad(assets.gameObject);
            GameObject musicPref = new GameObject("MusicManagerPref", typeof(AudioSource));
            musicPref.transform.SetParent(assets);
            Host.RegisterResource("MusicManagerPref", musicPref);
        }
        MusicCollection collection = new MusicCollection();
        AudioClip clip = AudioClip.Create("Level", 44100 * 60, 2, 44100, false);
        for (int i = 1; i <= 18; i++) typeof(MusicCollection).GetField("Stage_1_" + i).SetValue(collection, clip);
        collection.Bonus_1_1 = collection.Bonus_1_2 = collection.Bonus_1_3 = clip;
        options.selectedMusic = new SelectedMusicCollection();
        options.selectedMusic.selectionCollection = collection;
        new GameObject("MusicManager").AddComponent<MusicManager>();

        // The HUD, the level intro and the pause, died, finished and share screens.
        LevelGui.Build(ground);
    }

    static Sprite Blank()
    {
        return Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f), 1);
    }

    // A block of ground from x0 to x1 whose top is at top.
    static void Ground(string name, float x0, float x1, float top)
    {
        GameObject go = new GameObject(name, typeof(SpriteRenderer), typeof(BoxCollider2D));
        go.transform.position = new Vector3((x0 + x1) / 2, top - 50, 0);
        go.GetComponent<BoxCollider2D>().size = new Vector2(x1 - x0, 100);
    }

    static void PowerUp(int kind, Vector3 position)
    {
        GameObject go = new GameObject("PowerUp", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(DetectValnerel));
        go.layer = ItemLayer;
        go.transform.position = position;
        go.GetComponent<BoxCollider2D>().size = new Vector2(40, 40);
        go.GetComponent<BoxCollider2D>().isTrigger = true;
        System.Type type = kind == 0 ? typeof(PowerUpSpeedChange) : kind == 1 ? typeof(PowerUpResize) : typeof(PowerUpFrogJump);
        BasePowerUp powerUp = (BasePowerUp)go.AddComponent(type);
        powerUp.initDuration = 0.5f;
        powerUp.activeDuration = 3;
        powerUp.exitDuration = 0.5f;
    }
}
