// Test base: each test gets a fresh data folder, fresh game statics and a fresh engine, and boots
// the "Game" scene through the example host as the start command does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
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
        Input.ResetInput();
        LeanTween.cancelAll();
        UnityEngine.Purchasing.StandInStore.paid = false;
        AndroidNotifications.scheduled.Clear();
        Application.systemLanguage = SystemLanguage.English;
        // The game's statics start as on a fresh process.
        foreach (var (field, value) in Initial.Value) field.SetValue(null, Copy(value));
        Var.savePath = Application.persistentDataPath + "/saveData.bin";
    }

    /// <summary>The game's static fields as their initializers leave them.</summary>
    static readonly Lazy<List<(FieldInfo, object)>> Initial = new Lazy<List<(FieldInfo, object)>>(() =>
    {
        var list = new List<(FieldInfo, object)>();
        foreach (Type t in typeof(GameLogic).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
        {
            RuntimeHelpers.RunClassConstructor(t.TypeHandle);
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (!f.IsInitOnly && !f.IsLiteral) list.Add((f, Copy(f.GetValue(null))));
        }
        return list;
    });

    static object Copy(object value)
    {
        if (value is Array a) return a.Clone();
        if (value is IList || value is IDictionary || value is ICollection && value.GetType().IsGenericType)
            return Activator.CreateInstance(value.GetType(), value);
        return value;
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

    /// <summary>Holds on the water and lets go up a wave, as a careful player does, until the race ends.</summary>
    protected static void Race(float seconds)
    {
        for (int f = 0; f < seconds * 60 && The.gameLogic.gameState == GameState.Gameplay; f++)
        {
            Input.SetMouseButton(!The.player.inAir && The.player.body.velocity.y < 0.5f);
            Program.Frames(1);
        }
        Input.SetMouseButton(false);
    }

    /// <summary>Holds and lets go in a fixed rhythm, as the README's race does, until the race ends.</summary>
    protected static void Rhythm(float hold, float letGo)
    {
        for (int i = 0; i < 150 && The.gameLogic.gameState == GameState.Gameplay; i++)
        {
            Input.SetMouseButton(true);
            Seconds(hold);
            Input.SetMouseButton(false);
            Seconds(letGo);
        }
    }

    /// <summary>Boots a save whose tutorial is done and leaves the missions for the main menu.</summary>
    protected static void BootToMainMenu()
    {
        TutorialDone();
        Boot();
        if (The.gameUI.missionScreen.open) Press("MissionScreen.CloseButton");
        Seconds(1);
    }

    /// <summary>Boots a save whose tutorial is done, leaves the missions and presses play.</summary>
    protected static void StartRace()
    {
        UnityEngine.Random.InitState(1); // one track and one field of rivals
        TutorialDone();
        Boot();
        Var.mysteryBoxRun = false; // the boot draws it at random; a test that wants a box sets it
        if (The.gameUI.missionScreen.open) Press("MissionScreen.CloseButton");
        Seconds(1);
        Press("GuiControl.StartGame");
    }

    /// <summary>Carries the player to the last piece before the finish line (the rivals placed after it)
    /// and races it to the end.</summary>
    protected static void FinishRace(Action placeRivals = null)
    {
        float finish = Var.levelCompleteDistance + Var.levelDistanceStart;
        The.player.transform.position = new Vector3(0f, 0.5f, finish - 30f);
        placeRivals?.Invoke();
        Race(30);
    }

    /// <summary>Races a started race to its end, first or behind a bot, and opens the game over screen.</summary>
    protected static void EndRace(bool win = true)
    {
        if (!win) The.gameLogic.pawns.First(p => p != The.player).transform.position = new Vector3(0f, 0.5f, Var.levelCompleteDistance + Var.levelDistanceStart - 10f);
        FinishRace();
        Seconds(2);
        if (The.gameUI.missionScreen.open) Press("MissionScreen.CloseButton");
        Seconds(1);
        Assert.True(The.gameUI.gameOverScreen.open, Program.State());
    }

    /// <summary>Collects the run at the game over screen; the scene reloads to the main menu.</summary>
    protected static void Collect(string button = "CollectScoreButton")
    {
        Press("GameOverScreen." + button);
        Seconds(4);
        Assert.Equal(GameState.MainMenu, The.gameLogic.gameState);
    }

    /// <summary>A save whose tutorial is done, written before the boot.</summary>
    protected static void TutorialDone()
    {
        Var.tutorialCompleted = true;
        Var.recievedUpdate2 = true;
        Var.firstRunEver = false;
        Var.SaveData();
    }
}
