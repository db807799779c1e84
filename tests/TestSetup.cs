using System;
using System.IO;
using UnityEngine;
using Xunit;

// The game is full of singletons: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: a fresh scene and a fresh persistent data folder for each test, with the
/// FileManager that the boot scene holds.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Engine.Reset();
        Directory.CreateDirectory(DataPath);
        Engine.PersistentDataPath = DataPath;
        new GameObject("FileManager").AddComponent<FileManager>();
    }

    public virtual void Dispose()
    {
        Engine.Reset();
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }
}
