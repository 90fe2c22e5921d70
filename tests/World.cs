using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the engine stand-in afresh on its own temporary data folder, with the game's time scale back at 1
// (a static that a level intro sets to 0 and a new process would start at 1).
public abstract class World : IDisposable
{
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected World()
    {
        Host.Reset(dataPath);
        TimeEx.gameScale = 1;
    }

    protected static void Run(float seconds, float frame = 1 / 60f)
    {
        for (float t = 0; t < seconds; t += frame) Host.Frame(frame);
    }

    public virtual void Dispose()
    {
        try { Directory.Delete(dataPath, true); } catch (IOException) { }
    }
}
