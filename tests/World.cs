using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the engine stand-in afresh on its own temporary data folder, with the game's time scale back at 1
// (a static that a level intro sets to 0 and a new process would start at 1).
public abstract class World : IDisposable
{
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected World()
    {
        Program.Reset(dataPath);
        TimeEx.gameScale = 1;
    }

    protected static void Run(float seconds, float frame = 1 / 60f)
    {
        for (float t = 0; t < seconds; t += frame) Host.Frame(frame);
    }

    protected static void RunUntil(Func<bool> done, float maxSeconds)
    {
        for (float t = 0; t < maxSeconds && !done(); t += 1 / 60f) Host.Frame(1 / 60f);
    }

    // The highest value a reading takes over the given number of frames.
    protected static float Highest(Func<float> reading, int frames, float frame = 1 / 60f)
    {
        float highest = float.MinValue;
        for (int i = 0; i < frames; i++)
        {
            Host.Frame(frame);
            highest = Mathf.Max(highest, reading());
        }
        return highest;
    }

    // A UI button's onClick, as a tap on it raises it.
    protected static void Click(string name)
    {
        GameObject go = GameObject.Find(name);
        Assert.True(go != null, "no active object " + name);
        go.GetComponent<Button>().onClick.Invoke();
    }

    // A finger drawn from one world point to another over the given time, through the engine's mouse input.
    protected static void Swipe(Vector2 from, Vector2 to, float seconds = 0.3f)
    {
        Vector2 a = Camera.main.WorldToScreenPoint(from), b = Camera.main.WorldToScreenPoint(to);
        for (float t = 0; t <= seconds; t += 1 / 60f)
        {
            Host.SetMouse(a + (b - a) * Mathf.Min(t / seconds, 1), true);
            Host.Frame(1 / 60f);
        }
        Host.SetMouse(b, false);
        Host.Frame(1 / 60f);
    }

    public virtual void Dispose()
    {
        try { Directory.Delete(dataPath, true); } catch (IOException) { }
    }
}
