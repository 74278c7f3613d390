// Test base: each test gets a fresh data folder, fresh game statics and a fresh engine, and boots
// the "Game" scene through the example host as the start command does.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly string dataDir;

    protected GameTest()
    {
        dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dataDir);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
        Engine.Reset();
        // Statics start as on a fresh process: rerun every static initializer of the game.
        foreach (Type t in typeof(GameLogic).Assembly.GetTypes().Where(t => t.TypeInitializer != null && !t.ContainsGenericParameters))
            t.TypeInitializer.Invoke(null, null);
    }

    public void Dispose()
    {
        Engine.Reset();
        try { Directory.Delete(dataDir, true); } catch (IOException) { }
    }

    protected static void Boot(float seconds = 3f)
    {
        Program.Boot();
        Seconds(seconds);
    }

    protected static void Seconds(float seconds) => Program.Frames((int)Math.Round(seconds * 60f));

    protected static object Press(string command) => Program.Press(command.Split(' '));

    /// <summary>A save whose tutorial is done, written before the boot.</summary>
    protected static void TutorialDone()
    {
        Var.tutorialCompleted = true;
        Var.recievedUpdate2 = true;
        Var.firstRunEver = false;
        Var.SaveData();
    }
}
