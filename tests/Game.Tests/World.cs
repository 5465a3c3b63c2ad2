using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test runs in an emptied world with its own save folder; derive a test class from this.
/// </summary>
public abstract class World : IDisposable
{
    readonly string folder;
    protected readonly string dataPath;

    protected World()
    {
        // The game names its save files by appending to persistentDataPath, so they sit beside it: keep both in one folder.
        folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        dataPath = Path.Combine(folder, "data");
        Directory.CreateDirectory(dataPath);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
        Engine.Reset();
    }

    /// <summary>
    /// Runs frames until the condition holds or the game time runs out; returns whether it held.
    /// </summary>
    protected static bool RunUntil(Func<bool> condition, float seconds = 30f)
    {
        float end = Time.unscaledTime + seconds;
        while (!condition())
        {
            if (Time.unscaledTime > end)
                return false;
            Engine.Step();
        }
        return true;
    }

    /// <summary>
    /// Presses a key for one frame and runs that frame.
    /// </summary>
    protected static void Press(KeyCode key)
    {
        Input.Press(key);
        Engine.Step();
        Engine.Step();
    }

    /// <summary>
    /// What the game prints to standard output while the action runs.
    /// </summary>
    protected static string Output(Action action)
    {
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    public void Dispose()
    {
        Engine.Reset();
        Dialoguer.DataPath = null;
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", null);
        try { Directory.Delete(folder, true); } catch (IOException) { }
    }
}
