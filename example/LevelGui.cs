// The level's GUI, built into every level scene by LevelScene: the HUD (InGameGui) with its bars, pause button and pop-up
// texts, the level intro overlay and its stage label, the pause screen (with the option-set switcher), the died,
// finished and share screens, the developer screenshot keys; in the tutorial level (Stage_1_1) the tutorial and its hints,
// in the last level (Stage_1_18) the final credits on the finished screen. Positions are the slide-in elements' hidden
// places (UI units of a 1280 x 720 canvas); art is blank. Buttons call what an inspector would wire to them.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds the level's whole GUI under one "InGameGui" object: a 1280 x 720 canvas that scales with
/// the screen, the HUD bars and texts, the intro overlay prefab, and five screens, each built
/// inactive and stored in the HUD's fields. Which intro, whether the finished screen gets credits
/// and whether the tutorial is added all follow from the active scene's name. The tutorial part
/// finds Valnerel, the wand, the witch and the finish line already in the scene, so Build must run
/// after the level builder has made them. The result screens share ScreenButtons and ShotOverlay,
/// and every UI element comes from MenuScene's helpers.
/// </summary>
public static class LevelGui
{
    /// <summary>
    /// Compared by exact match with the active scene's name; any other level gets the plain intro,
    /// no tutorial and no credits.
    /// </summary>
    public const string TutorialLevel = "Stage_1_1", LastLevel = "Stage_1_18";

    // ground: the layers the tutorial drops its mushrooms, bonuses and finish line onto.
    public static InGameGui Build(LayerMask ground)
    {
        // Read once, at build time, so Build must run while the level being built is the active
        // scene.
        string scene = SceneManager.GetActiveScene().name;
        bool tutorial = scene == TutorialLevel;

        // The scaled screenshot arrays hold one entry each: a 1920 x 1080 shot whose prefix is
        // "_hd".
        InGameGui hud = new GameObject("InGameGui", typeof(TakeScreenshot)).AddComponent<InGameGui>();
        TakeScreenshotScaled scaled = hud.gameObject.AddComponent<TakeScreenshotScaled>();
        scaled.screenshotRes = new[] { new Vector2(1920, 1080) };
        scaled.prefix = new[] { "_hd" };
        // The canvas size and the scaler's reference resolution are both 1280 x 720, so every
        // local position below is in those units and scales with the real screen.
        Transform canvas = UI("Canvas", hud.transform, typeof(Canvas), typeof(CanvasScaler)).transform;
        ((RectTransform)canvas).sizeDelta = new Vector2(1280, 720);
        canvas.GetComponent<CanvasScaler>().referenceResolution = new Vector2(1280, 720);
        canvas.GetComponent<CanvasScaler>().uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;

        // HUD bars wait 90 above their places, the pause button 147 to the right of its place.
        hud.pauseButton = Button("ButtonPause", canvas, hud.pauseGame).gameObject;
        // The bonus, progress and fairy bars sit at x -400, 0 and 400; the power-up bar shares x 0
        // with the progress bar. The fairy bar's slider child is named "progress", not "Slider".
        hud.bonusPanel = Bar("BonusPanel", canvas, "Slider", new Vector2(-400, 90));
        UI("bonusSymbol", hud.bonusPanel.transform, typeof(Image));
        hud.progressPanel = Bar("ProgressPanel", canvas, "Slider", new Vector2(0, 90));
        UI("bestmark", hud.progressPanel.transform, typeof(Image));
        hud.fairyMagicBar = Bar("FairyMagicBar", canvas, "progress", new Vector2(400, 90));
        hud.activePowerUpBar = Bar("PowerUpBar", canvas, "Slider", new Vector2(0, 90));
        UI("icon", hud.activePowerUpBar.transform, typeof(Image));
        // The record and warning texts start hidden and are left for the HUD to show.
        hud.recordText = UI("RecordText", canvas, typeof(Text));
        hud.recordText.SetActive(false);
        hud.warningText = UI("WarningText", canvas, typeof(Text));
        hud.warningText.SetActive(false);
        UI("IntroStageLabel", canvas, typeof(Text)).GetComponent<Text>().fontSize = 60;
        // Built under the inactive prefab holder, so its camera and quad run nothing here.
        hud.levelIntroPrefab = IntroOverlay(tutorial);

        // Each screen builder deactivates its screen before returning it, so none of them shows
        // when the level starts.
        hud.pauseScreen = PauseScreen(canvas, hud);
        hud.debugScreen = DebugScreen(canvas, hud);
        hud.diedScreen = DiedScreen(canvas);
        // Only the last level gets the credits part of the finished screen.
        hud.finishedScreen = FinishedScreen(canvas, scene == LastLevel);
        hud.screenshotScreen = ShareScreen(canvas);

        // Tutorial finds objects through FindObjectOfType and dereferences the witch and finish
        // line at once, so the scene must already hold a WitchAi and a Finishline.
        if (tutorial)
        {
            Tutorial(hud, canvas, ground);
        }
        return hud;
    }

    // A HUD bar: a slider with its "Fill" under the child named slider, and the bar's text.
    static GameObject Bar(string name, Transform canvas, string slider, Vector2 hidden)
    {
        // Hierarchy: the bar's Image, under it the slider (its Slider with an Image "Fill") and a
        // Text; the whole bar starts at its hidden place.
        GameObject bar = UI(name, canvas, typeof(Image));
        bar.transform.localPosition = hidden;
        GameObject s = UI(slider, bar.transform, typeof(Slider));
        UI("Fill", s.transform, typeof(Image));
        UI("Text", bar.transform, typeof(Text));
        return bar;
    }

    // The intro overlay: a camera drawing into a texture shown on a quad that zooms open.
    static GameObject IntroOverlay(bool tutorial)
    {
        // The prefab's name depends on the tutorial flag; both branches wire the same camera,
        // renderer and quad, just into different overlay components.
        GameObject prefab = LevelEnemies.Prefab(tutorial ? "TutorialLevelIntro" : "LevelIntro");
        Camera camera = new GameObject("OverlayCamera", typeof(Camera)).GetComponent<Camera>();
        camera.transform.SetParent(prefab.transform, false);
        GameObject quad = new GameObject("OverlayQuad", typeof(MeshFilter), typeof(MeshRenderer));
        quad.transform.SetParent(prefab.transform, false);
        if (tutorial)
        {
            TutorialLevelIntroOverlay overlay = prefab.AddComponent<TutorialLevelIntroOverlay>();
            overlay.overlayCamera = camera;
            overlay.overlayRenderer = quad.GetComponent<MeshRenderer>();
            overlay.overlayObject = quad;
        }
        else
        {
            LevelIntroOverlay overlay = prefab.AddComponent<LevelIntroOverlay>();
            overlay.overlayCamera = camera;
            overlay.overlayRenderer = quad.GetComponent<MeshRenderer>();
            overlay.overlayObject = quad;
        }
        return prefab;
    }

    // The buttons every result screen has; retry, sound and share wait at y 0, exit at x 169.
    static GameObject ScreenButtons(GameObject screen, out GameObject retry, out GameObject sound, out GameObject exit,
        UnityAction onRetry, UnityAction onExit, UnityAction onShare)
    {
        // The retry, sound and exit buttons go straight into the caller's fields through the out
        // parameters; only exit is moved, so the others stay at the screen's local origin.
        retry = Button("ButtonRetry", screen.transform, onRetry).gameObject;
        sound = MenuScene.SoundToggle(screen.transform);
        exit = Button("ButtonExit", screen.transform, onExit).gameObject;
        exit.transform.localPosition = new Vector3(169, 0, 0);
        // The share button, which carries a RawImage child, is the return value; each caller
        // stores it as its socialShareButton.
        GameObject share = Button("ButtonShare", screen.transform, onShare).gameObject;
        UI("RawImage", share.transform, typeof(RawImage));
        return share;
    }

    /// <summary>
    /// A Text whose content InGameGuiText picks by the given text type.
    /// </summary>
    static GameObject Label(string name, Transform parent, InGameGuiText.TextType type)
    {
        GameObject label = UI(name, parent, typeof(Text), typeof(InGameGuiText));
        label.GetComponent<InGameGuiText>().textType = type;
        return label;
    }

    // What a screen shows over the screenshot it shares: the stage and the records.
    static GameObject ShotOverlay(Transform screen)
    {
        // Starts inactive, so it only appears when a screen turns it on for a shot.
        GameObject overlay = UI("ScreenshotOverlay", screen);
        Label("Stage", overlay.transform, InGameGuiText.TextType.LevelName);
        UI("RecordPercent", overlay.transform, typeof(Image));
        UI("RecordBonus", overlay.transform, typeof(Image));
        overlay.SetActive(false);
        return overlay;
    }

    static InGameGuiScreenPause PauseScreen(Transform canvas, InGameGui hud)
    {
        // The background is black at half opacity; the screen's fields are filled with objects
        // while its handlers are wired to the buttons.
        GameObject go = UI("PauseScreen", canvas);
        InGameGuiScreenPause pause = go.AddComponent<InGameGuiScreenPause>();
        pause.panelBackground = UI("Background", go.transform, typeof(Image));
        pause.panelBackground.GetComponent<Image>().color = new Color(0, 0, 0, 0.5f);
        pause.resumeButton = Button("ButtonResume", go.transform, pause.onButtonResumeClick).gameObject;
        pause.socialShareButton = ScreenButtons(go, out pause.retryButton, out pause.toggleSoundButton, out pause.exitToMainMenuButton,
            pause.onButtonRetryClick, pause.onButtonExitClick, pause.onButtonShareClick);
        pause.screenshotOverlay = ShotOverlay(go.transform);
        pause.labelPause = Label("LabelPause", go.transform, InGameGuiText.TextType.Pause);
        pause.labelStage = Label("LabelStage", go.transform, InGameGuiText.TextType.LevelName);
        pause.labelCount = UI("LabelCount", go.transform, typeof(Text));
        // This button is only wired to the handler that opens the option-set screen; no field
        // keeps it.
        Button("ButtonOptionSets", go.transform, pause.OnDebugShowGameOptionsClick);
        go.SetActive(false);
        return pause;
    }

    // The developer's option-set switcher, opened from the pause screen.
    static InGameGuiDebug DebugScreen(Transform canvas, InGameGui hud)
    {
        // Option-set buttons come from a prefab under the inactive holder, each with a Label text,
        // for the screen to copy into "Content".
        GameObject go = UI("OptionSetScreen", canvas);
        InGameGuiDebug debug = go.AddComponent<InGameGuiDebug>();
        debug.scrollContent = UI("Content", go.transform);
        GameObject button = LevelEnemies.Prefab("OptionSetButton", typeof(RectTransform), typeof(Image), typeof(Button));
        UI("Label", button.transform, typeof(Text));
        debug.buttonPrefab = button;
        Button("ButtonClose", go.transform, debug.OnCloseClick);
        go.SetActive(false);
        return debug;
    }

    static InGameGuiScreenDied DiedScreen(Transform canvas)
    {
        // Same frame as the pause screen, plus the labels for progress, record and bonus percent.
        GameObject go = UI("DiedScreen", canvas);
        InGameGuiScreenDied died = go.AddComponent<InGameGuiScreenDied>();
        died.panelBackground = UI("Background", go.transform, typeof(Image));
        died.panelBackground.GetComponent<Image>().color = new Color(0, 0, 0, 0.5f);
        died.socialShareButton = ScreenButtons(go, out died.retryButton, out died.toggleSoundButton, out died.exitToMainMenuButton,
            died.onButtonRetryClick, died.onButtonExitClick, died.onButtonShareClick);
        died.screenshotOverlay = ShotOverlay(go.transform);
        died.groupStageLabel = Label("LabelStage", go.transform, InGameGuiText.TextType.LevelName);
        died.labelProgress = Label("LabelProgress", go.transform, InGameGuiText.TextType.FinishPercent);
        died.labelProgressRecord = Label("LabelRecord", go.transform, InGameGuiText.TextType.Record);
        died.labelBonus = Label("LabelBonus", go.transform, InGameGuiText.TextType.BonusPercent);
        go.SetActive(false);
        return died;
    }

    static InGameGuiScreenFinished FinishedScreen(Transform canvas, bool lastLevel)
    {
        GameObject go = UI("FinishedScreen", canvas);
        InGameGuiScreenFinished finished = go.AddComponent<InGameGuiScreenFinished>();
        // The content slides away for the credits in the last level; their button lies outside it.
        Transform content = UI("Content", go.transform).transform;
        // Unlike the other screens, every button and label goes under "Content" rather than the
        // screen itself.
        finished.socialShareButton = ScreenButtons(content.gameObject, out finished.retryButton, out finished.toggleSoundButton,
            out finished.exitToMainMenuButton, finished.onButtonRetryClick, finished.onButtonExitClick, finished.onButtonShareClick);
        finished.nextButton = Button("ButtonNext", content, finished.onButtonNextClick).gameObject;
        finished.screenshotOverlay = ShotOverlay(content);
        Label("LabelStage", content, InGameGuiText.TextType.LevelName);
        Label("LabelDone", content, InGameGuiText.TextType.LevelDone);
        // Star1, Star2 and Star3, each an Image with an Image "Fill" child, end up in
        // star1..star3.
        GameObject[] stars = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            stars[i] = UI("Star" + (i + 1), content, typeof(Image));
            UI("Fill", stars[i].transform, typeof(Image));
        }
        finished.star1 = stars[0];
        finished.star2 = stars[1];
        finished.star3 = stars[2];
        finished.record = UI("Record", content, typeof(Image));
        finished.bonusRecord = UI("BonusRecord", content, typeof(Image));
        finished.bonusText = UI("BonusText", content, typeof(Text)).GetComponent<Text>();
        // Both particle systems are made as plain objects and then parented to "Content"; the
        // bonus particles start inactive.
        finished.appearParticles = new GameObject("AppearParticles", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        finished.appearParticles.transform.SetParent(content, false);
        finished.bonusParticles = new GameObject("BonusParticles", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        finished.bonusParticles.transform.SetParent(content, false);
        finished.bonusParticles.gameObject.SetActive(false);
        finished.animator = UI("FinishAnimation", content, typeof(Animator)).GetComponent<Animator>();
        finished.buttonUnlockedBonus = Button("ButtonBonusLevel", content, finished.onButtonExitToBonusLevel).gameObject;
        UI("Star", finished.buttonUnlockedBonus.transform, typeof(Image));
        finished.textUnlockedBonus = Label("TextBonusLevel", content, InGameGuiText.TextType.BonusLevelUnlocked);

        if (lastLevel)
        {
            // The credits reuse the finished screen's bonus button and text, while their final
            // text and done button hang on the screen itself, beside "Content".
            InGameGuiScreenFinishedGame credits = go.AddComponent<InGameGuiScreenFinishedGame>();
            credits.content = content.gameObject;
            credits.bonusButton = finished.buttonUnlockedBonus;
            credits.bonusText = finished.textUnlockedBonus;
            credits.finalText = UI("FinalText", go.transform, typeof(Text)).GetComponent<Text>();
            credits.finalText.gameObject.SetActive(false);
            Button("ButtonLastLevelDone", go.transform, credits.onButtonLastLevelDoneClick);
        }
        go.SetActive(false);
        return finished;
    }

    // The share screen: the shot in its frame with the flash, the share buttons, and More / Resume waiting at y -150.
    static InGameGuiScreenScreenshot ShareScreen(Transform canvas)
    {
        GameObject go = UI("ShareScreen", canvas);
        InGameGuiScreenScreenshot share = go.AddComponent<InGameGuiScreenScreenshot>();
        // The shot sits in "ShotContainer" > "Screenshot" > a RawImage; the white blend and share
        // buttons are separate children.
        share.guiStuff = UI("Gui", go.transform);
        share.shotContainer = UI("ShotContainer", go.transform);
        share.screenshotImage = UI("Screenshot", share.shotContainer.transform);
        UI("Image", share.screenshotImage.transform, typeof(RawImage));
        share.whiteBlend = UI("WhiteBlend", go.transform, typeof(Image));
        share.screenshotShareGui = UI("ShareGui", go.transform);
        share.buttonTwitter = Button("ButtonTwitter", share.screenshotShareGui.transform, share.shareWithTwitter).gameObject;
        share.buttonFacebook = Button("ButtonFacebook", share.screenshotShareGui.transform, share.shareWithFacebook).gameObject;
        share.buttonWhatsapp = Button("ButtonWhatsapp", share.screenshotShareGui.transform, share.shareWithWhatsApp).gameObject;
        share.buttonMore = Button("ButtonMore", go.transform, share.shareWithOther).gameObject;
        share.buttonResume = Button("ButtonResumeShare", go.transform, share.abortSharing).gameObject;
        share.buttonGameService = Button("ButtonGameService", go.transform, share.OnGameCenterButton).gameObject;
        // The game-service button is also placed at y -150, in the same spot as More and Resume.
        foreach (GameObject button in new[] { share.buttonMore, share.buttonResume, share.buttonGameService })
            button.transform.localPosition = new Vector3(0, -150, 0);
        go.SetActive(false);
        return share;
    }

    // The tutorial of the first level: its text box, hints, marks and pop-up over the HUD, and the level's own
    // Valnerel, wand, witch and finish line; its panels are the HUD's bars.
    static void Tutorial(InGameGui hud, Transform canvas, LayerMask ground)
    {
        // The tutorial object is a plain scene object, not under the canvas; only its texts and
        // hints are UI.
        GameObject go = new GameObject("Tutorial");
        TutorialControl tutorial = go.AddComponent<TutorialControl>();
        tutorial.valnerel = UnityEngine.Object.FindObjectOfType<ValnerelController>();
        tutorial.wand = UnityEngine.Object.FindObjectOfType<MagicWand>();
        tutorial.witch = UnityEngine.Object.FindObjectOfType<WitchAi>().gameObject;
        // The finish line waits out of reach until the tutorial's last section places it ahead of Valnerel.
        tutorial.finishLine = UnityEngine.Object.FindObjectOfType<Finishline>().gameObject;
        tutorial.finishLine.transform.position = new Vector3(100000, 0, 0);
        // The same ground mask the level builder uses, which leaves out the item layer.
        tutorial.groundMask = ground;
        // These are the HUD's own bars, so the tutorial acts on the very panels the player sees.
        tutorial.bonusPanel = hud.bonusPanel;
        tutorial.progressPanel = hud.progressPanel;
        tutorial.fairyPanel = hud.fairyMagicBar;

        tutorial.buttonTutSkip = Button("ButtonSkipTutorial", canvas, tutorial.ButtonSkipClicked);
        // 560 right and 300 up, in canvas units.
        tutorial.buttonTutSkip.transform.localPosition = new Vector3(560, 300, 0);
        tutorial.skipTutorialLabel = Label("LabelSkipTutorial", canvas, InGameGuiText.TextType.TutorialSkip);
        tutorial.textTut = UI("Text", UI("TutorialTextBox", canvas, typeof(Image)).transform, typeof(Text)).GetComponent<Text>();
        tutorial.drawHand = UI("HintDraw", canvas, typeof(Image));
        tutorial.overcomeHand = UI("HintOvercome", canvas, typeof(Image));
        tutorial.drawProtectShield = UI("HintProtect", canvas, typeof(Image));
        tutorial.shouldNotOvertake = UI("HintNoOvertake", canvas, typeof(Image));
        tutorial.right = UI("Marks", canvas);
        tutorial.right.transform.localPosition = new Vector3(0, 37, 0);
        // Three marks at x -60, 0 and 60 (i = 0, 1, 2), inside a group raised to y 37.
        for (int i = 0; i < 3; i++)
            UI("Mark" + i, tutorial.right.transform, typeof(Image)).transform.localPosition = new Vector3(-60 + 60 * i, 0, 0);
        tutorial.awesomeContainer = UI("Awesome", canvas);
        UI("Text", tutorial.awesomeContainer.transform, typeof(Text));
        tutorial.awesomeContainer.SetActive(false);
        tutorial.debugLabel = UI("TutorialSection", canvas, typeof(Text)).GetComponent<Text>();

        // A world sprite, not a UI element; it starts hidden.
        tutorial.wrong = new GameObject("Wrong", typeof(SpriteRenderer));
        tutorial.wrong.SetActive(false);
        // The mushroom to get over: 300 high, dropped at half size onto the ground.
        tutorial.mushroomPrefab = LevelEnemies.Prefab("TutorialMushroom", typeof(SpriteRenderer), typeof(BoxCollider2D));
        // 120 wide.
        tutorial.mushroomPrefab.GetComponent<BoxCollider2D>().size = new Vector2(120, 300);
        tutorial.bonusPrefab = LevelEnemies.Prefab("TutorialBonus", typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(Bonus));
        // Made a trigger, with the same radius 20 as the level's bonuses.
        tutorial.bonusPrefab.GetComponent<CircleCollider2D>().radius = 20;
        tutorial.bonusPrefab.GetComponent<CircleCollider2D>().isTrigger = true;
    }

    /// <summary>
    /// Both helpers forward to MenuScene, so level and menu elements are built the same way; Button
    /// takes any number of click actions.
    /// </summary>
    static GameObject UI(string name, Transform parent, params Type[] components) { return MenuScene.UI(name, parent, components); }

    static Button Button(string name, Transform parent, params UnityAction[] onClick) { return MenuScene.Button(name, parent, onClick); }
}
