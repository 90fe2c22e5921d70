// The enemies of a level scene, as the scene would hold them with their inspector fields (blank placeholder art):
// the chasing witch with her spawner and switches, path and ground walkers, the boss and the cave light switches.
// The level builder calls these after it has made the ground, Valnerel and the camera. Prefabs (the fireball, the
// shot's charge effect) are objects under an inactive holder, so they run nothing until instantiated.
using UnityEngine;
using UnityEngine.UI;

public static class LevelEnemies
{
    static GameObject prefabs;

    // An object that only serves as a prefab: active itself, but under the scene's inactive "Prefabs" holder.
    public static GameObject Prefab(string name, params System.Type[] components)
    {
        if (prefabs == null)
        {
            prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
        }
        GameObject go = new GameObject(name, components);
        go.transform.SetParent(prefabs.transform, false);
        return go;
    }

    // The chasing witch "Witch" at height y: she follows once the level's physics start (OnGlobalLevelPhysicsStarts),
    // held off-screen until Valnerel passes spawnX plus showAfterSeconds; she avoids the layers in scanMask.
    public static WitchAi Witch(float y, float spawnX, LayerMask scanMask, float showAfterSeconds = 3)
    {
        GameObject go = new GameObject("Witch", typeof(Animator), typeof(SkeletonAnimator), typeof(SpriteRenderer));
        go.transform.position = new Vector3(0, y, 0);
        WitchAi witch = go.AddComponent<WitchAi>();
        witch.scanTop = scanMask;
        witch.scanBottom = scanMask;
        go.AddComponent<WitchSwitchObserver>();

        GameObject spawner = new GameObject("WitchSpawner");
        spawner.transform.position = new Vector3(spawnX, y, 0);
        spawner.AddComponent<WitchSpawner>().showWitchAfterSeconds = showAfterSeconds;
        return witch;
    }

    // A fire switch at x: when the witch passes it she charges and shoots a fireball at Valnerel.
    public static WitchSwitchShot ShotSwitch(float x, float shootSpeed = 600)
    {
        GameObject fireball = Prefab("Fireball", typeof(CircleCollider2D), typeof(DetectValnerel), typeof(Rigidbody2D), typeof(WitchFireball));
        fireball.GetComponent<CircleCollider2D>().radius = 15;
        fireball.GetComponent<CircleCollider2D>().isTrigger = true;
        fireball.GetComponent<Rigidbody2D>().isKinematic = true;

        WitchSwitchShot shot = new GameObject("WitchSwitchShot").AddComponent<WitchSwitchShot>();
        shot.transform.position = new Vector3(x, 0, 0);
        shot.shootSpeed = shootSpeed;
        shot.projectile = fireball;
        shot.projectileLoad = Prefab("FireballLoad", typeof(SpriteRenderer));
        return shot;
    }

    // A hide switch at x: hide sends the flying witch into hiding, otherwise she comes back.
    public static WitchSwitchHide HideSwitch(float x, bool hide)
    {
        WitchSwitchHide sw = new GameObject("WitchSwitchHide").AddComponent<WitchSwitchHide>();
        sw.transform.position = new Vector3(x, 0, 0);
        sw.hide = hide;
        return sw;
    }

    // A broom that kills Valnerel on touch, walking a Bezier spline (points relative to position, 3 per curve plus 1).
    public static PathWalker SplineEnemy(Vector3 position, Vector3[] points, bool loop, PathWalker.Behavior behavior, float speed = 100)
    {
        GameObject path = new GameObject("BroomPath");
        path.transform.position = position;
        BezierSpline spline = path.AddComponent<BezierSpline>();
        spline.points = points;
        spline.Loop = loop;
        return Walker(path, behavior, speed);
    }

    // A broom on a circle (or an arc of it: fullness below 1) around center.
    public static PathWalker CircleEnemy(Vector3 center, float radius, float fullness, PathWalker.Behavior behavior, float speed = 100)
    {
        GameObject path = new GameObject("BroomCircle");
        path.transform.position = center;
        CircleSpline circle = path.AddComponent<CircleSpline>();
        circle.radiusX = radius;
        circle.circleFullness = fullness;
        return Walker(path, behavior, speed);
    }

    static PathWalker Walker(GameObject path, PathWalker.Behavior behavior, float speed)
    {
        GameObject go = new GameObject("Broom", typeof(Animator), typeof(SpriteRenderer), typeof(BroomPatrolAnim), typeof(CircleCollider2D), typeof(DetectValnerel), typeof(KillOnTouch));
        go.GetComponent<CircleCollider2D>().radius = 40;
        go.GetComponent<CircleCollider2D>().isTrigger = true;
        go.transform.SetParent(path.transform, false);
        PathWalker walker = go.AddComponent<PathWalker>();
        walker.behavior = behavior;
        walker.walkPixelPerSecond = speed;
        return walker;
    }

    // A spider that walks the ground layers left or right and turns at walls and abysses; it kills on touch.
    public static GroundWalker GroundEnemy(Vector3 position, LayerMask ground, PPhysicSimpleBody.WalkDir dir, float speed = 50)
    {
        GameObject go = new GameObject("GroundWalker", typeof(Animator), typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(DetectValnerel), typeof(KillOnTouch));
        go.GetComponent<CircleCollider2D>().radius = 20;
        go.GetComponent<CircleCollider2D>().isTrigger = true;
        go.transform.position = position;
        GroundWalker walker = go.AddComponent<GroundWalker>();
        walker.ground = ground;
        walker.dir = dir;
        walker.speedPixelPerSeconds = speed;
        return walker;
    }

    // The boss: the witch (made with Witch) takes witchLife hits from the fairies Valnerel knocks into her, then falls,
    // the outro text scrolls and the level is finished. The outro text sits on the given canvas.
    public static BossWitch Boss(WitchAi witch, Transform canvas, int witchLife = 20)
    {
        GameObject text = new GameObject("OutroText", typeof(RectTransform), typeof(Text));
        text.transform.SetParent(canvas, false);
        text.SetActive(false);

        BossWitch boss = witch.gameObject.AddComponent<BossWitch>();
        boss.witchLife = witchLife;
        boss.outroText = text.GetComponent<Text>();
        boss.hitSound = new GameObject[0];
        return boss;
    }

    // A boss fairy at position: touched by Valnerel it flies into the witch and hits her.
    public static BossFairy BossFairy(Vector3 position)
    {
        GameObject go = new GameObject("BossFairy", typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(DetectValnerel));
        go.GetComponent<CircleCollider2D>().radius = 30;
        go.GetComponent<CircleCollider2D>().isTrigger = true;
        go.transform.position = position;
        return go.AddComponent<BossFairy>();
    }

    // A cave: it darkens while Valnerel runs from darkFrom to darkTo and lights up again from lightFrom to lightTo.
    public static CaveMainLightSwitchOn Cave(float darkFrom, float darkTo, float lightFrom, float lightTo)
    {
        GameObject overlay = new GameObject("LightOverlay", typeof(CameraQuad));
        overlay.GetComponent<MeshRenderer>().material.mainTexture = new Texture2D(4, 4);
        GameObject darker = new GameObject("GlobalDarker", typeof(SpriteRenderer));

        CaveMainLightSwitch dark = new GameObject("CaveLightSwitch").AddComponent<CaveMainLightSwitch>();
        dark.lightOverlayRenderer = overlay.GetComponent<MeshRenderer>();
        dark.lightOverlayQuad = overlay.GetComponent<CameraQuad>();
        dark.globalDarker = darker;
        dark.worldXBorder = darkFrom;
        dark.worldXBorderEnd = darkTo;
        dark.swapBGOff = new GameObject[0];
        dark.swapBGOn = new GameObject[0];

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
}
