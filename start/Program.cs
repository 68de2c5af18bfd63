using System;
using System.Globalization;
using TMPro.Examples;
using UnityEngine;

/// <summary>
/// The start: builds the scene, runs its frames at 60 a second and takes the player's taps and drags
/// as typed commands, one a line, until quit, the end of the input or Application.Quit.
/// </summary>
public static class Program
{
    public const float FrameLength = 1f / 60f;
    const string Usage = "usage: wait S | press X Y | move X Y | release | start | home | skins | skin N | continue | decline | rate N | close | screen | quit";

    /// <summary>Options: --seed N makes a run repeatable; --identifier ID runs as a build that carries ID.</summary>
    public static void Main(string[] args)
    {
        int seed = Array.IndexOf(args, "--seed");
        if (seed >= 0)
            UnityEngine.Random.InitState(int.Parse(args[seed + 1]));
        if (args.Length > 0 && args[0] == "Benchmark03")
        {
            BuildBenchmark(args.Length > 1 ? int.Parse(args[1]) : 0, args.Length > 2 ? int.Parse(args[2]) : 12);
            Engine.Frame(FrameLength);
            Console.Write(Engine.Screen());
            return;
        }
        int identifier = Array.IndexOf(args, "--identifier");
        var scene = new GameScene(identifier >= 0 ? args[identifier + 1] : GameScene.Identifier);
        Engine.Frame(FrameLength);
        string line;
        while (!Application.quitting && (line = Console.ReadLine()) != null && line.Trim() != "quit")
            if (!Run(scene, line))
                Console.WriteLine(Usage);
    }

    /// <summary>Runs one typed command; false when it is unknown or misses its number.</summary>
    public static bool Run(GameScene scene, string command)
    {
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return true;
        float[] numbers = new float[words.Length - 1];
        for (int i = 1; i < words.Length; i++)
            if (!float.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[i - 1]))
                return false;
        int needed = words[0] == "press" || words[0] == "move" ? 2 : words[0] == "wait" || words[0] == "skin" || words[0] == "rate" ? 1 : 0;
        if (numbers.Length < needed)
            return false;

        switch (words[0])
        {
            case "wait":
                for (int frame = 0; frame < Math.Round(numbers[0] * 60) && !Application.quitting; frame++)
                    Engine.Frame(FrameLength);
                break;
            case "press": Input.Press(numbers[0], numbers[1]); break;
            case "move": Input.Move(numbers[0], numbers[1]); break;
            case "release": Input.Release(); break;
            case "start": Tap(scene.ui.startGameButton.gameObject, scene.ui.startButtonClicked); break;
            case "home": Tap(scene.ui.leaderboardButton.gameObject, scene.ui.leaderboardButtonClicked); break;
            case "skins": Tap(scene.ui.skinsButton.gameObject, scene.OpenSkins); break;
            case "skin":
                if (numbers[0] < 0 || numbers[0] >= scene.skins.Count)
                    return false;
                Tap(scene.skinsPanel, scene.skins[(int)numbers[0]].Clicked);
                break;
            case "continue": Tap(scene.ui.secondChancePanel, scene.ui.secondChance); break;
            case "decline": Tap(scene.ui.secondChancePanel, () => scene.ui.CancelSecondChance(true)); break;
            case "rate": Tap(scene.rateUs.RateUsPanel, () => scene.rateUs.OnRatePopUpClose((int)numbers[0])); break;
            case "close": scene.Close(); break;
            case "screen": Console.Write(Engine.Screen()); break;
            default: return false;
        }
        return true;
    }

    /// <summary>A tap on a button acts only while the button, or the panel that holds it, is on screen.</summary>
    static void Tap(GameObject shown, Action press)
    {
        if (shown.activeInHierarchy)
            press();
        else
            Console.WriteLine(shown.name + " is not on screen");
    }

    /// <summary>A scene with the TextMesh Pro example Benchmark03, and a Font when SpawnType is not 0.</summary>
    public static void BuildBenchmark(int spawnType, int numberOfNPC)
    {
        Engine.Reset();
        new GameObject("Main Camera").AddComponent<Camera>();
        Benchmark03 benchmark = new GameObject("Benchmark03").AddComponent<Benchmark03>();
        benchmark.SpawnType = spawnType;
        benchmark.NumberOfNPC = numberOfNPC;
        if (spawnType != 0)
            benchmark.TheFont = new Font { name = "font", material = new Material { name = "font" } };
    }
}
