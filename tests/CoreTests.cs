using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class CoreTests : World
{
    public CoreTests()
    {
        SaveGame.getCurrent().load();
    }

    // The texts are read once a run: back to the default language for the next test.
    public override void Dispose()
    {
        PlayerPrefs.DeleteAll();
        ValnerelI18N.Refresh();
        base.Dispose();
    }

    // Empty scenes for the menu and every other name the test loads, then the first scene as the example builds it.
    static GameCore Boot(params string[] scenes)
    {
        Host.RegisterScene("Menu3D", () => { });
        foreach (string name in scenes) Host.RegisterScene(name, () => { });
        return Start();
    }

    static GameCore Start()
    {
        Host.RegisterScene(Scenes.First, BootScene.Build);
        Host.LoadScene(Scenes.First);
        Run(0.1f);
        return GameObject.Find("GameCore").GetComponent<GameCore>();
    }

    static LevelSession EndedSession(GameCore core, string level, string reason, int bonus, int bonusCount, float dieX = 0)
    {
        LevelSession s = core.saveGame.createSession(level);
        s.endReason = reason;
        s.collectedBonus = bonus;
        s.bonusCount = bonusCount;
        s.valnerelStartPositionX = 0;
        s.finishLinePosition = 1000;
        s.diePositionX = dieX;
        s.endTime = s.startTime.AddSeconds(30);
        return s;
    }

    // The first scene keeps GameCore, which loads the save and counts the start; WaitForUnityLogo loads Menu3D.
    [Fact]
    public void BootLoadsSaveCountsStartAndOpensMenu()
    {
        SaveGame.getCurrent().createSession("Stage_1_1");
        SaveGame.getCurrent().save();
        SaveGame.getCurrent().createSession("Stage_1_2"); // never saved: the load at start drops it
        PlayerPrefs.SetInt("STARTED", 4);

        GameCore core = Boot();

        Assert.Equal("Menu3D", SceneManager.GetActiveScene().name);
        Assert.Same(SaveGame.getCurrent(), core.saveGame);
        Assert.Equal(new[] { "Stage_1_1" }, core.saveGame.getAllSessions().Select(s => s.levelName));
        Assert.Equal(5, PlayerPrefs.GetInt("STARTED"));
        Assert.Equal(0, Host.ErrorCount);
    }

    // Sessions ended through GameCore are saved and come back in the next run, with their level and world overviews.
    [Fact]
    public void SessionsSavedAndLoadedBackWithOverviews()
    {
        GameCore core = Boot();
        EndedSession(core, "Stage_1_1", "DIED", 1, 4, 400);
        LevelSession finished = EndedSession(core, "Stage_1_1", "FINISHED", 2, 4);
        finished.collectedGems[1] = true;
        EndedSession(core, "Stage_1_2", "FINISHED", 4, 4);
        EndedSession(core, "Stage_1_2", "USER_RETRY", 0, 4);
        core.onLevelSessionEnded();

        Host.Reset(dataPath);
        core = Boot();

        LevelOverview one = core.saveGame.getLevelOverview("Stage_1_1", 1);
        Assert.True(one.levelFinished);
        Assert.Equal(2, one.numPlayed);
        Assert.Equal(1, one.numDeath);
        Assert.Equal(2, one.numAttemptsToFinish);
        Assert.Equal(40f, one.farestDieSession.getLevelFinishPercent(), 3);
        Assert.Equal(50f, one.getBonusPercent(), 3);
        Assert.Equal(15, one.score);
        Assert.Equal(TimeSpan.FromSeconds(60), one.playTime);

        WorldOverview world = core.saveGame.getWorldOverview("Stage_1");
        Assert.Equal(15 + 120, world.score);
        Assert.Equal(1, world.numDeaths);
        Assert.Equal(1, world.numCollectedGems);
        Assert.False(world.worldFinished);
        Assert.False(world.levelGroupBonusLevel[0]);
    }

    // A save file of version 1 is refused: nothing is loaded and the error is logged.
    [Fact]
    public void VersionOneSaveIsRejected()
    {
        File.WriteAllBytes(Path.Combine(dataPath, "save.dat10"), new byte[] { 1, 0, 0, 0, 0 });
        GameCore core = Boot();
        Assert.Empty(core.saveGame.getAllSessions());
        Assert.Equal(1, Host.ErrorCount);
    }

    // The score of a finished level follows its best bonus share, not the bonus count of the last session played.
    [Fact]
    public void LevelScoreUsesBestSessionBonus()
    {
        GameCore core = Boot();
        EndedSession(core, "Stage_1_2", "FINISHED", 0, 4);
        Assert.Equal(0, core.saveGame.getLevelOverview("Stage_1_2", 2).score);
        EndedSession(core, "Stage_1_2", "FINISHED", 2, 4);
        EndedSession(core, "Stage_1_2", "USER_ABORT", 0, 0);
        Assert.Equal(60, core.saveGame.getLevelOverview("Stage_1_2", 2).score);
    }

    // The story intro comes once before the first level 1; levels, the next level and bonus levels load their
    // scenes, each with a new session linked to the one before.
    [Fact]
    public void StartLevelBonusAndNextLoadScenesWithSessions()
    {
        GameCore core = Boot("Stage_1_intro", "Stage_1_1", "Stage_1_2", "Bonus_1_2");

        core.startLevel(1, 1, true);
        Run(0.1f);
        Assert.Equal("Stage_1_intro", SceneManager.GetActiveScene().name);
        Assert.Null(core.currentSession);

        core.startLevel(1, 1, true);
        core.startLevel(1, 1, true); // the intro's end and its skip button: one start
        Run(0.1f);
        Assert.Equal("Stage_1_1", SceneManager.GetActiveScene().name);
        LevelSession first = core.currentSession;
        Assert.Equal("Stage_1_1", first.levelName);
        Assert.Equal(1, core.saveGame.getNumSessions("Stage_1_1"));

        first.endReason = "FINISHED";
        core.onLevelSessionEnded();
        core.startNextLevel();
        Run(0.1f);
        Assert.Equal("Stage_1_2", SceneManager.GetActiveScene().name);
        Assert.Same(first, core.currentSession.activeMetaData.lastLevelSession);

        core.startLevel(1, 2, false);
        Run(0.1f);
        Assert.True(core.currentSession.continued);

        core.lastPlayedLevel = -1;
        core.startBonusLevel(2);
        Run(0.1f);
        Assert.Equal("Bonus_1_2", SceneManager.GetActiveScene().name);
        Assert.Equal("Bonus_1_2", core.currentSession.levelName);
        Assert.True(core.lastPlayedLevelWasBonusLevel);

        core.startNextLevel();
        Run(0.1f);
        Assert.Equal("Menu3D", SceneManager.GetActiveScene().name);
        Assert.Equal("LEVEL_SELECT", core.lastMenuState);

        core.startLevel(1, 1, true);
        Run(0.1f);
        Assert.Equal("Stage_1_1", SceneManager.GetActiveScene().name);
    }

    // Holding Yes for 5 s in the menu's dialog discards and saves all sessions, resets achievements, clears the
    // prefs and reloads the menu on level select.
    [Fact]
    public void DeleteAllAfterHoldingYes()
    {
        Scenes.Register();
        GameCore core = Start();
        EndedSession(core, "Stage_1_1", "FINISHED", 1, 1);
        core.gameService.reportLevelAchievement(1, 100);
        Run(1f);

        UnityEngine.Object.FindObjectOfType<MenuControl>().OnShowDeleteAllDialog();
        MenuDeleteDialog dialog = UnityEngine.Object.FindObjectOfType<MenuDeleteDialog>();
        dialog.OnPointerDownOnYesDown();
        Run(4.5f);
        Assert.Equal(1, core.saveGame.getLevelOverview("Stage_1_1", 1).numPlayed);
        Run(1f);

        Assert.Equal(0, core.saveGame.getLevelOverview("Stage_1_1", 1).numPlayed);
        Assert.Equal(0, core.gameService.getLevelAchievementProgress(1));
        Assert.False(PlayerPrefs.HasKey("STARTED"));
        Assert.Equal("LEVEL_SELECT", core.lastMenuState);
        core.saveGame.load();
        Assert.True(core.saveGame.getAllSessions().Single().discarded);
        Assert.NotSame(dialog, UnityEngine.Object.FindObjectOfType<MenuDeleteDialog>());
    }

    // The language list offers the shipped languages; after choosing one (as the menu's language button does: prefer,
    // refresh, reload) the scene's texts come in that language.
    [Fact]
    public void LanguageChoiceTranslatesTexts()
    {
        Text text = null;
        Host.RegisterScene("Menu3D", () =>
        {
            text = new GameObject("Label", typeof(Text)).GetComponent<Text>();
            text.gameObject.AddComponent<TextI18N>().textKey = ValnerelI18N.Keys.level_done;
        });
        Start();
        Assert.Equal("Level done!", text.text);
        Assert.Equal(new[] { "English", "German" }, I18N.instance.GetSupportedLanguages());
        Assert.Equal("Deutsch", I18N.instance.GetSupportedLanguageName("German"));

        ValnerelI18N.instance.setUserPreferedLanguage("German");
        ValnerelI18N.Refresh();
        SceneManager.LoadScene("Menu3D");
        Run(0.1f);

        Assert.Equal("German", ValnerelI18N.instance.getSelectedLanguage());
        Assert.Equal("Level geschafft!", text.text);
        Assert.Equal("Bonuslevel 2", ValnerelI18N.instance.getTranslatedFormat(ValnerelI18N.Keys.ingame_bonusstage, 2));
    }

    // The game-service panel of the menu with the fields its scene binds, its toggle wired as the scene wires it, shown.
    static MenuGameService GameServicePanel(GameCore core)
    {
        MenuGameService panel = null;
        Host.Build(() =>
        {
            panel = new GameObject("Panel").AddComponent<MenuGameService>();
            panel.catchCountValue = new GameObject("c", typeof(Text)).GetComponent<Text>();
            panel.achievementValue = new GameObject("a", typeof(Text)).GetComponent<Text>();
            panel.useLabel = new GameObject("u", typeof(Text)).GetComponent<Text>();
            panel.connectState = new GameObject("s", typeof(Text)).GetComponent<Text>();
            panel.connectCheckbox = new GameObject("t", typeof(Toggle)).GetComponent<Toggle>();
            MenuGameService p = panel;
            panel.connectCheckbox.onValueChanged.AddListener(on => p.BoolGameServiceEnabled = on);
        });
        Run(0.1f);
        panel.show(core, core.saveGame.getWorldOverview("Stage_1"));
        return panel;
    }

    // The game-service panel's label follows the stand-in through connecting, connected and switched off.
    [Fact]
    public void GameServicePanelFollowsConnectState()
    {
        GameCore core = Boot();
        MenuGameService panel = GameServicePanel(core);
        Assert.Equal("Connecting...", panel.connectState.text);
        Run(1f);
        Assert.Equal("Connected", panel.connectState.text);

        panel.connectCheckbox.isOn = false;
        Run(0.1f);
        Assert.Equal(ConnectState.None, core.gameService.getConnectState());
        Assert.Equal("Not connected", panel.connectState.text);
        Assert.True(PlayerPrefsConstants.getBool("GAMESERVICE_DISABLED", false));
    }

    // With the service switched on but not connected, tapping achievements asks for a connect, though the toggle is
    // already on and raises no change.
    [Fact]
    public void GameServiceButtonReconnectsWhenTheToggleIsAlreadyOn()
    {
        GameCore core = Boot();
        MenuGameService panel = GameServicePanel(core);
        Run(1f);
        core.gameService.disconnect();
        Assert.True(panel.connectCheckbox.isOn);

        panel.OnGameServiceOpenAchievements();
        Assert.Equal(ConnectState.ConnectingInProgress, core.gameService.getConnectState());
    }

    // The tester toggle is dead after its date: six and more taps leave the tester mode off.
    [Fact]
    public void CheatAreaDoesNothingAfterItsDate()
    {
        GameCore core = Boot();
        CheatArea cheat = null;
        Host.Build(() => cheat = new GameObject("Cheat", typeof(Image)).AddComponent<CheatArea>());
        Run(0.1f);
        for (int i = 0; i < 10; i++) cheat.OnToggleTestmode();
        Assert.False(core.isTester);
        Assert.Equal(0f, cheat.GetComponent<Image>().color.a);
    }

    // A scene's music comes from the collection by the scene's name; the sound toggle cycles On, Off, Bgm, Sfx and
    // mutes what each state says.
    [Fact]
    public void MusicPerSceneAndSoundToggle()
    {
        GameObject assets = new GameObject("Assets");
        assets.SetActive(false);
        UnityEngine.Object.DontDestroyOnLoad(assets);
        GameObject pref = new GameObject("MusicManagerPref", typeof(AudioSource));
        pref.transform.SetParent(assets.transform);
        Host.RegisterResource("MusicManagerPref", pref);
        var collection = new MusicCollection();
        collection.Stage_1_3 = AudioClip.Create("Stage_1_3", 44100, 1, 44100, false);
        var selected = new SelectedMusicCollection { selectionCollection = collection };
        SwitchMusic toggle = null;
        Host.RegisterScene("Stage_1_3", () =>
        {
            new GameObject("Music").AddComponent<MusicManager>().selectedMusic = selected;
            toggle = new GameObject("Sound", typeof(Image)).AddComponent<SwitchMusic>();
            toggle.buttonImage = toggle.GetComponent<Image>();
        });
        GameCore core = Boot();
        core.startLevel(1, 3, true);
        Run(0.2f);

        AudioSource music = GameObject.Find("BackgroundMusic").GetComponent<AudioSource>();
        Assert.Same(collection.Stage_1_3, music.clip);
        Assert.True(music.isPlaying);
        // A switch fades the clip out over half its time, then the next one in over the other half.
        AudioClip next = AudioClip.Create("Next", 44100, 1, 44100, false);
        UnityEngine.Object.FindObjectOfType<MusicManager>().setSwitchClip(next);
        Run(1.5f);
        Assert.Same(next, music.clip);
        Assert.InRange(music.volume, 0.2f, 0.8f);

        toggle.onUiToggleButton();
        Assert.Equal(GameCore.MusicState.Off, core.musicEnabled);
        Assert.True(AudioListener.pause && MusicManager.muteMusic && SoundEffectOneShot.muteSoundEffects);
        toggle.onUiToggleButton();
        Assert.True(!MusicManager.muteMusic && SoundEffectOneShot.muteSoundEffects);
        toggle.onUiToggleButton();
        Assert.True(MusicManager.muteMusic && !SoundEffectOneShot.muteSoundEffects);
        toggle.onUiToggleButton();
        Assert.Equal(GameCore.MusicState.On, core.musicEnabled);
        Assert.False(AudioListener.pause || MusicManager.muteMusic || SoundEffectOneShot.muteSoundEffects);
    }

    // A DifficulityOverwrite applies only under its difficulty; the debug switcher picks another option set and
    // reloads the level, whose overwrite then applies.
    [Fact]
    public void DifficultyOverwriteFollowsDebugOptionSwitch()
    {
        var folder = new GameOptionFolder();
        folder.availableOptionSets.Add(new GameOptionSet { name = "Normal" });
        folder.availableOptionSets.Add(new GameOptionSet { name = "Easy", Difficulty = GamePlayDifficulty.Easy1 });
        InGameGuiDebug debug = null;
        WitchSwitchShot shot = null;
        Host.RegisterScene("Stage_1_4", () =>
        {
            var level = new GameObject("LevelCore", typeof(LevelCore), typeof(LevelStats));
            level.AddComponent<GlobalGameOptions>().gameOptionFolder = folder;
            var witch = new GameObject("Witch");
            shot = new GameObject("Shot").AddComponent<WitchSwitchShot>();
            shot.transform.SetParent(witch.transform);
            var easy = witch.AddComponent<Easy1Difficulty>();
            easy.witchSwitch = true;
            easy.witchShotSpeed = 5;

            var button = new GameObject("Button", typeof(Image), typeof(Button));
            new GameObject("Label", typeof(Text)).transform.SetParent(button.transform);
            debug = new GameObject("Debug").AddComponent<InGameGuiDebug>();
            debug.buttonPrefab = button;
            debug.scrollContent = new GameObject("Content");
        });
        Host.LoadScene("Stage_1_4");
        Run(0.1f);
        Assert.Equal(0f, shot.shootSpeed);

        Button easyButton = debug.scrollContent.GetComponentsInChildren<Button>()[1];
        Assert.Equal("Easy", easyButton.GetComponentInChildren<Text>().text);
        easyButton.onClick.Invoke();
        Run(0.1f);

        Assert.Equal(1, folder.selectedGameOptionIndex);
        Assert.Equal(GamePlayDifficulty.Easy1, GlobalGameOptions.getGlobalGameOptions().options.Difficulty);
        Assert.Equal(5f, shot.shootSpeed);
    }

    // A level's override of the path limit, set when LevelCore is done, is the value the wand reads.
    [Fact]
    public void PathLimitOverrideIsRead()
    {
        GlobalGameOptions options = null;
        Host.Build(() =>
        {
            var level = new GameObject("LevelCore", typeof(LevelCore), typeof(LevelStats));
            options = level.AddComponent<GlobalGameOptions>();
            level.AddComponent<OverwriteGameOptions>().overwriteGameOptionLimitPathsPerDeciPixel = 7;
        });
        float baseValue = options.optionsLimitPathsPerDeciPixel;
        Run(0.1f);
        Assert.Equal(7f, options.optionsLimitPathsPerDeciPixel);
        Assert.NotEqual(7f, baseValue);
    }
}
