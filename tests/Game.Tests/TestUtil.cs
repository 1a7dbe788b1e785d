using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test gets a fresh engine, scene list and data folder, and runs frames on the real clock.</summary>
public abstract class EngineTest : IDisposable
{
    protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected EngineTest()
    {
        Engine.Reset();
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
        PlayerPrefs.Reload();
        Scenes.Register();
    }

    public virtual void Dispose()
    {
        Engine.Reset();
        try { Directory.Delete(DataDir, true); } catch (IOException) { }
    }

    /// <summary>Runs frames until the condition holds; fails after the timeout.</summary>
    protected static void RunUntil(Func<bool> done, float timeout = 10f)
    {
        float end = Time.realtimeSinceStartup + timeout;
        while (!done())
        {
            Assert.True(Time.realtimeSinceStartup < end, "timed out");
            Engine.Frame();
            Thread.Sleep(5);
        }
    }

    protected static void RunFor(float seconds) { float end = Time.realtimeSinceStartup + seconds; RunUntil(() => Time.realtimeSinceStartup >= end, seconds + 5f); }
}
