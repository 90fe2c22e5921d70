// Stage_1_intro, the story intro GameCore plays before the very first level 1: the spotlight that opens and closes the
// scene, the witch carrying Valnerel off, the fairy that strikes her, the three story texts flying in letter by letter,
// the logo, the skip button and the music. Blank placeholder art. GameCore comes from the first scene.
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public static class IntroScene
{
    public const string Name = "Stage_1_intro";

    public static void Build()
    {
        GameObject camera = new GameObject("Main Camera", typeof(Camera), typeof(MainCamera));
        camera.tag = "MainCamera";
        new GameObject("GlobalGameOptions", typeof(GlobalGameOptions));

        if (Resources.Load("MusicManagerPref") == null)
        {
            Transform assets = new GameObject("Resources").transform;
            assets.gameObject.SetActive(false);
            Object.DontDestroyOnLoad(assets.gameObject);
            new GameObject("MusicManagerPref", typeof(AudioSource)).transform.SetParent(assets);
            Host.RegisterResource("MusicManagerPref", assets.Find("MusicManagerPref").gameObject);
        }
        MusicCollection collection = new MusicCollection();
        collection.Stage_1_intro = AudioClip.Create("Stage_1_intro", 44100 * 60, 2, 44100, false);
        MusicManager music = new GameObject("MusicManager").AddComponent<MusicManager>();
        music.selectedMusic = new SelectedMusicCollection();
        music.selectedMusic.selectionCollection = collection;

        new GameObject("SpotLight", typeof(SpriteRenderer), typeof(IntroSpotLight));
        new GameObject("OverlayQuad", typeof(MeshFilter), typeof(MeshRenderer));

        // The witch flies left with the captured Valnerel.
        GameObject witch = new GameObject("IntroWitch", typeof(SpriteRenderer), typeof(Animator), typeof(IntroWitch));
        witch.transform.position = new Vector3(600, 150, 0);
        GameObject captured = new GameObject("CapturedValnerel", typeof(SpriteRenderer), typeof(IntroValnerel));
        captured.transform.SetParent(witch.transform, false);
        captured.transform.localPosition = new Vector3(0, -60, 0);

        GameObject logo = new GameObject("IntroLogo", typeof(SpriteRenderer), typeof(Animator), typeof(IntroLogo), typeof(LogoAnimation));
        logo.SetActive(false);

        IntroFairy fairy = new GameObject("IntroFairy", typeof(SpriteRenderer)).AddComponent<IntroFairy>();
        fairy.transform.position = new Vector3(500, 600, 0);
        fairy.ExplodePrefab = LevelEnemies.Prefab("Explosion", typeof(ParticleSystem));
        fairy.ValnerelPrefab = LevelEnemies.Prefab("Valnerel", typeof(SpriteRenderer), typeof(IntroRunningValnerel));
        fairy.FairyPrefab = LevelEnemies.Prefab("Fairy", typeof(SpriteRenderer), typeof(FairyMovement));
        fairy.ExplodeSound = LevelEnemies.Prefab("ExplodeSound", typeof(AudioSource), typeof(SoundEffectOneShot));
        fairy.capturedValnerel = captured;
        fairy.IntroLogo = logo;
        fairy.newMusic = AudioClip.Create("Stage_1_1", 44100 * 60, 2, 44100, false);

        Transform canvas = MenuScene.UI("FixedCanvas", null, typeof(Canvas)).transform;
        ((RectTransform)canvas).sizeDelta = new Vector2(1280, 720);
        GameObject text = MenuScene.UI("IntroText", canvas, typeof(Text), typeof(SpriteText), typeof(LetterTextAnimation));
        text.GetComponent<Text>().fontSize = 40;
        text.GetComponent<LetterTextAnimation>().text = text.GetComponent<Text>();
        GameObject skip = MenuScene.UI("ButtonSkipIntro", canvas, typeof(Image), typeof(Button), typeof(IntroSkipButton));
        skip.GetComponent<Button>().onClick.AddListener(skip.GetComponent<IntroSkipButton>().Skip);
    }

    // Stands in for the logo's animation clip, whose events move the logo onto the HUD layer and then hand over to
    // the spotlight (animation events are not played by the engine stand-in).
    public class LogoAnimation : MonoBehaviour
    {
        IEnumerator Start()
        {
            IntroLogo logo = GetComponent<IntroLogo>();
            yield return new WaitForSeconds(0.5f);
            logo.SwitchZIndex();
            yield return new WaitForSeconds(2f);
            logo.ScrollToValnerel();
        }
    }
}
