using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using AnimRecorder;
using AnimRecorder.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RecordingTests : World
{
    // A letter's fly-in and half its fade-out are recorded to a file and replayed onto another letter.
    [Fact]
    public void LetterAnimationRecordedToFileReplaysOntoALetter()
    {
        string file = Path.Combine(dataPath, "test.anim.binary");
        SpriteText spriteText = null;
        Host.Build(() =>
        {
            var text = new GameObject("Text").AddComponent<Text>();
            text.text = "AB";
            var go = new GameObject("Letters");
            spriteText = go.AddComponent<SpriteText>();
            go.AddComponent<LetterTests>().text = text;
        });
        Run(0.05f);
        SpriteLetter source = spriteText.letter[0], target = spriteText.letter[1];
        var anim = source.gameObject.AddComponent<LetterAnimation>();
        anim.waitDuration = 0.3f;
        anim.flyInDuration = 0.5f;
        var recorder = new GameObject("Recorder").AddComponent<LetterAnimationRecorder>();
        recorder.source = source.gameObject;
        recorder.recordToPath = file;
        recorder.fps = 50;
        Run(0.1f);
        recorder.StopRecord();
        Assert.False(File.Exists(file));

        // The second take is the one saved; its first step comes after the frame that sets it up.
        recorder.StartRecord();
        Run(1 / 60f);
        float takeStart = Time.fixedTime + Time.fixedDeltaTime;
        Vector3 start = source.transform.localPosition;
        Run(1.4f);
        anim.Hide();
        Run(0.15f);
        Vector3 end = source.transform.localPosition;
        Color endColor = source.spriteRenderer.color;
        float takeLength = Time.fixedTime - takeStart;
        recorder.StopRecord();
        Run(0.05f);
        Assert.True(File.Exists(file));
        Assert.True(recorder == null);

        var play = target.gameObject.AddComponent<PlayLetterAnimation>();
        play.path = file;
        Vector3 offset = target.transform.localPosition;
        float maxAlpha = 0, minY = offset.y;
        for (int i = 0; i < 200; i++)
        {
            Run(1 / 60f);
            maxAlpha = Mathf.Max(maxAlpha, target.spriteRenderer.color.a);
            minY = Mathf.Min(minY, target.transform.localPosition.y);
        }

        Assert.Equal(1f, maxAlpha, 3);
        Assert.True(minY < offset.y - 10);
        Vector3 expected = offset + end - start;
        Assert.Equal(expected.x, target.transform.localPosition.x, 3);
        Assert.Equal(expected.y, target.transform.localPosition.y, 3);
        Assert.Equal(endColor.a, target.spriteRenderer.color.a, 3);
        Assert.Equal(0, Host.ErrorCount);
        // The stored times are those elapsed since the take's first sample, one sample a step at 50 fps.
        using (var loader = new FileLoader(file))
        {
            var saved = new AnimationRecorder();
            saved.Load(loader, play);
            Assert.Equal(takeLength, saved.Duration, 3);
        }

        // A file of another version is refused once, and the letter is left alone after it.
        string other = Path.Combine(dataPath, "other.anim.binary");
        File.WriteAllBytes(other, new byte[] { 2, 0, 0, 0 });
        source.gameObject.AddComponent<PlayLetterAnimation>().path = other;
        Run(1);
        Assert.Equal(1, Host.ErrorCount);
    }

    // Gets a recorder past its Start, which always switches it off, with the session and replay start Start would set up.
    static GameplayRecorder Recorder(GameplayRecorder.RecordMode mode, GameplaySession session)
    {
        GameplayRecorder recorder = new GameObject("GameplayRecorder").AddComponent<GameplayRecorder>();
        recorder.mode = mode;
        Run(0.05f);
        Assert.False(recorder.enabled);
        BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
        bool record = mode == GameplayRecorder.RecordMode.Record;
        typeof(GameplayRecorder).GetField(record ? "recordSession" : "replaySession", flags).SetValue(recorder, session);
        if (!record)
            typeof(GameplayRecorder).GetField("replayStartDelta", flags).SetValue(recorder, session.elements.First(e => e.what == GameplaySessionElementType.GAME_START).when);
        Assert.True((bool)typeof(GameplayRecorder).GetMethod("internRegister", flags).Invoke(recorder, null));
        recorder.enabled = true;
        recorder.OnGlobalLevelPhysicsStarts();
        return recorder;
    }

    static List<Vector2> Points()
    {
        return UnityEngine.Object.FindObjectOfType<MagicLine>().getInternPath().getSwipeList().Select(p => p.pos).ToList();
    }

    // Swipes drawn with the wand are recorded into a session, saved as .nrec, loaded back and replayed into the wand.
    [Fact]
    public void GameplaySessionSavedAndLoadedReplaysSwipesIntoWand()
    {
        Scenes.Register();
        Host.LoadScene("Stage_1_1");
        Run(0.1f);
        MagicWand wand = GameObject.Find("MagicWand").GetComponent<MagicWand>();
        GameplayRecorder recorder = Recorder(GameplayRecorder.RecordMode.Record, new GameplaySession());
        Assert.Same(recorder, wand.recorder);
        wand.onTouchSwipeStart(new Vector2(300, -100));
        for (int i = 1; i <= 12; i++)
        {
            Run(1 / 60f);
            wand.onTouchSwipeUpdate(new Vector2(300 + 20 * i, -100 + 2 * i));
        }
        wand.onTouchSwipeEnd(new Vector2(540, -76));
        Run(1 / 60f);
        List<Vector2> drawn = Points();
        Assert.Equal(13, drawn.Count);
        recorder.OnGlobalStopGameLogic();
        string[] files = Directory.GetFiles(Application.persistentDataPath, "Stage_1_1_*.nrec");
        Assert.Single(files);
        // ReplayLast takes the newest recording, here not the last by name.
        string older = Path.Combine(Application.persistentDataPath, "Stage_1_9_20250101-000000.nrec");
        File.Copy(files[0], older);
        File.SetLastWriteTimeUtc(older, File.GetLastWriteTimeUtc(files[0]).AddHours(-1));
        string last = (string)typeof(GameplayRecorder).GetMethod("findLastReplay", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(recorder, new object[] { new GameplaySession().getBasePath() });
        Assert.Equal(files[0], last);

        Host.LoadScene("Stage_1_1");
        Run(0.1f);
        wand = GameObject.Find("MagicWand").GetComponent<MagicWand>();
        var replay = new GameplaySession();
        replay.load(last);
        Assert.Equal(17u, replay.used);
        Recorder(GameplayRecorder.RecordMode.Replay, replay);
        Assert.Null(UnityEngine.Object.FindObjectOfType<MagicLine>());
        Run(0.5f);
        Assert.Equal(drawn, Points());
        Assert.Equal(0, Host.ErrorCount);
    }

    // A recording older than file version 2 is refused with an error and loads no entries.
    [Fact]
    public void GameplaySessionRefusesOldFileVersion()
    {
        string file = Path.Combine(dataPath, "old.nrec");
        File.WriteAllBytes(file, new byte[] { 1, 1, 0, 0, 0 });
        var session = new GameplaySession();
        session.load(file);
        Assert.Equal(0u, session.used);
        Assert.Equal(1, Host.ErrorCount);
    }
}
