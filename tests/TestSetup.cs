using System;
using System.IO;
using System.Linq;
using System.Reflection;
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
    /// <summary>What the game logged during the test.</summary>
    protected readonly StringWriter Log = new StringWriter();
    readonly TextWriter _console = Console.Out;

    protected GameTest()
    {
        Console.SetOut(Log);
        Engine.Reset();
        Directory.CreateDirectory(DataPath);
        Engine.PersistentDataPath = DataPath;
        new GameObject("FileManager").AddComponent<FileManager>();
    }

    public virtual void Dispose()
    {
        Console.SetOut(_console);
        Engine.Reset();
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }

    /// <summary>Replaces plain singletons by new ones, as a restarted game has.</summary>
    protected static void Fresh(params Type[] singletons)
    {
        foreach (var t in singletons)
            t.GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Activator.CreateInstance(t, true));
    }

    /// <summary>The newest live component of that type in the scene.</summary>
    protected static T Find<T>() where T : Component
    {
        return Engine.Objects.Select(o => o.GetComponent<T>()).LastOrDefault(c => c != null);
    }
}
