// The example host: does the engine's part for the game. It registers the "Game" scene, loads it,
// runs frames and reads one command a line from standard input (see README).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    /// <summary>
    /// One engine step is a sixtieth of a second, so "seconds 2" below runs 120 steps.
    /// </summary>
    const float Frame = 1f / 60f;

    public static void Main()
    {
        // The current thread and any later thread both use the invariant culture, so int.Parse in
        // "frames" and any formatting that names no culture read and write a dot for decimals.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Boot();
        string line;
        // ReadLine gives null at the end of input, which ends the session like "quit"; blank lines
        // and lines starting with # are skipped without an echo.
        while ((line = System.Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            if (line == "quit") break;
            System.Console.WriteLine("> " + line);
            // Press calls game methods through MethodInfo.Invoke, which wraps what they throw in a
            // TargetInvocationException, so the inner message is printed when there is one; a
            // failed command does not stop the loop.
            try { Run(line); }
            catch (Exception e) { System.Console.WriteLine("error: " + (e.InnerException ?? e).Message); }
            // Checked after each command, so a command that makes the game ask to quit ends the
            // loop before the next line is read.
            if (Application.quitRequested) break;
        }
        // Leaving the app pauses it first, as the phone does.
        Engine.ApplicationPause(true);
        // One frame is run after the pause, as the pause and resume commands below also do.
        Frames(1);
    }

    /// <summary>Registers the scene and loads it, as Unity does on start.</summary>
    public static void Boot()
    {
        SceneManager.RegisterScene("Game", GameScene.Build);
        SceneManager.LoadSceneNow("Game");
    }

    public static void Frames(int count) { for (int i = 0; i < count; i++) Engine.Step(Frame); }

    public static void Run(string line)
    {
        // The line must hold at least one word, which Main ensures by dropping blank lines; rest
        // is everything after the command word with its inner spacing kept, for console and text.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string rest = line.Substring(words[0].Length).Trim();
        switch (words[0])
        {
            case "frames": Frames(int.Parse(words[1])); break;
            // Seconds become whole frames by rounding: 0.5 gives 30 frames, 0.01 gives 0.6 and so
            // 1.
            case "seconds": Frames((int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) * 60f)); break;
            case "hold": Input.SetMouseButton(true); break;
            case "release": Input.SetMouseButton(false); break;
            case "drag": Input.SetMousePosition(new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), Input.mousePosition.y, 0f)); break;
            case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true)); Frames(1); break;
            case "press": Press(words.Skip(1).ToArray()); break;
            case "console": Rennotra.Console.instance.ExecuteCommand(rest); break;
            // Prints the text of every found Text component whose name equals the rest of the
            // line, one per line, and nothing if none matches.
            case "text": foreach (var text in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>().Where(t => t.name == rest)) System.Console.WriteLine(text.text); break;
            case "pause": Engine.ApplicationPause(true); Frames(1); break;
            case "resume": Engine.ApplicationPause(false); Frames(1); break;
            case "state": System.Console.WriteLine(State()); break;
            default: System.Console.WriteLine("unknown command: " + words[0]); break;
        }
    }

    /// <summary>Calls a public method on the scene's active component of a type, as a button does.</summary>
    public static object Press(params string[] words)
    {
        string objectName = null;
        // A first word without a dot names the object: "press Left Foo.Bar 3" looks for a Foo on
        // an object named Left and calls Bar with "3".
        if (!words[0].Contains('.')) { objectName = words[0]; words = words.Skip(1).ToArray(); }
        string[] parts = words[0].Split('.');
        // GetType needs the full name, so a type inside a namespace must be written with it.
        Type type = typeof(GameLogic).Assembly.GetType(parts[0]) ?? throw new ArgumentException("no type " + parts[0]);
        var targets = UnityEngine.Object.FindObjectsOfType(type).Cast<Component>().Where(c => objectName == null || c.name == objectName).ToArray();
        if (targets.Length == 0) throw new ArgumentException("no active " + parts[0] + (objectName != null ? " on " + objectName : ""));
        string[] args = words.Skip(1).ToArray();
        // An overload fits when the arguments cover its required parameters and do not outnumber
        // all of them; the one with the fewest parameters wins, so with Bar(int) and Bar(int, bool
        // = false) one argument picks Bar(int).
        MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
            .Where(m => m.Name == parts[1] && m.GetParameters().Count(p => !p.IsOptional) <= args.Length && m.GetParameters().Length >= args.Length)
            .OrderBy(m => m.GetParameters().Length).FirstOrDefault() ?? throw new ArgumentException("no method " + words[0]);
        var ps = method.GetParameters();
        object[] values = ps.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
        // A static method is called without a target; an instance method runs on the first
        // matching component only, and parameters past the given arguments take their declared
        // defaults.
        object result = method.Invoke(method.IsStatic ? null : targets[0], values);
        Frames(1);
        return result;
    }

    static object Convert(string text, Type type)
    {
        if (type.IsEnum) return Enum.Parse(type, text, true);
        // Parameters of a Unity object type are filled by looking an object up by name in the
        // scene.
        if (typeof(UnityEngine.Object).IsAssignableFrom(type)) return GameScene.FindNamed(text, type) ?? throw new ArgumentException("no " + type.Name + " named " + text);
        // Everything else goes through Convert.ChangeType with the invariant culture, so "2.5"
        // becomes a number and "true" a bool.
        return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    /// <summary>One line: game state, open menus, coins, gems, stage, player position and place, upgrade levels, the settings, the missions.</summary>
    public static string State()
    {
        // m && m.open skips destroyed entries as well as closed menus; with none open the line
        // shows menus=[].
        var open = MenuScreen.screens == null ? "" : string.Join(",", MenuScreen.screens.Where(m => m && m.open).Select(m => m.name));
        var player = The.player;
        // Without a player the boat is Var.selectedShipName and z and place are 0; without game
        // logic both state fields print as -.
        return string.Format(CultureInfo.InvariantCulture,
            "state={0} over={1} menus=[{2}] coins={3:0.##} gems={4} run={5:0.##} stage={6} boat={7} z={8:F1} place={9} tutorial={10} tokens={11} bossLevel={12} boostLevel={13} earningLevel={14} sound={15} vibration={16} sensitivity={17}",
            The.gameLogic ? The.gameLogic.gameState.ToString() : "-", The.gameLogic ? The.gameLogic.gameOverType.ToString() : "-", open,
            Var.totalScore, Var.totalGems, Var.scoreInRun, Var.startingLevel, player && player.currentSkin ? player.currentSkin.name : Var.selectedShipName,
            player ? player.transform.position.z : 0f, player ? player.racePosition : 0, Var.tutorialCompleted, Var.currentTokens, Var.bossLevel, Var.boostLevel, Var.earningLevel, Audio.enabled, Vibration.isEnabled, Var.controlSensitivity)
            + " missions=[" + (The.missionScreen ? string.Join(", ", The.missionScreen.missions.Select(m => string.Format(CultureInfo.InvariantCulture,
                "{0} {1} bar={2:F2} +{3}{4}", m.challenge, m.completionPercent.text, m.maximumSlider.fillAmount, m.reward, m.complete ? " done" : ""))) : "") + "]";
    }
}
