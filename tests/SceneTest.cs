using System.IO;
using UnityEngine;
using Xunit;

// The stand-in engine and the game's scripts hold their scene in static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from fresh PlayerPrefs and a fresh scene that the start builds, and plays it through
/// the start's typed commands and the stand-in's frame loop.
/// </summary>
public abstract class SceneTest
{
    protected GameScene scene;
    protected readonly StringWriter log = new StringWriter();
    protected static GameManager game => GameManager.instance;
    protected static PlayerController player => GameManager.instance.player;

    protected SceneTest()
    {
        File.Delete("playerprefs.txt");
        Random.InitState(1);
        System.Console.SetOut(log);
    }

    /// <summary>Starts the game, as the README command does: the scene, then its first frame.</summary>
    protected void Launch(string identifier = GameScene.Identifier)
    {
        scene = new GameScene(identifier);
        Engine.Frame(Program.FrameLength);
    }

    protected void Type(params string[] commands)
    {
        foreach (string command in commands)
            Assert.True(Program.Run(scene, command), command);
    }

    /// <summary>Runs frames until done holds, calling beforeEach before each; fails after maxSeconds.</summary>
    protected static int FramesUntil(System.Func<bool> done, float maxSeconds = 15f, System.Action beforeEach = null)
    {
        int frames = 0;
        while (!done())
        {
            Assert.True(frames++ < maxSeconds * 60, "not reached in " + maxSeconds + " s");
            beforeEach?.Invoke();
            Engine.Frame(Program.FrameLength);
        }
        return frames;
    }

    /// <summary>Keeps the rockets far from the plane and from each other, so that nothing hits.</summary>
    protected static void HoldRocketsAway()
    {
        for (int i = 0; i < game.rockets.Count; i++)
            game.rockets[i].transform.position = player.transform.position + new Vector3(20f + 3f * i, 20f);
    }

    /// <summary>Holds the first rocket beside the plane, near enough to charge the fever, and the others away.</summary>
    protected static void NearMiss()
    {
        HoldRocketsAway();
        game.rockets[0].transform.position = player.transform.position + new Vector3(1f, 0f);
    }

    /// <summary>Takes every rocket out of the round, as the end of a fever does.</summary>
    protected static void ClearRockets()
    {
        while (game.rockets.Count > 0)
        {
            Object.Destroy(game.rockets[0].gameObject);
            game.DestroyMissile(game.rockets[0]);
        }
    }

    /// <summary>Waits, rockets held away, until there are count rockets.</summary>
    protected static void WaitForRockets(int count)
    {
        FramesUntil(() => game.rockets.Count >= count, 15f, HoldRocketsAway);
        HoldRocketsAway();
    }

    /// <summary>Puts the first two rockets on top of each other, off the plane, and runs the frame.</summary>
    protected static void CollideTwoRockets()
    {
        WaitForRockets(2);
        game.rockets[0].transform.position = game.rockets[1].transform.position = player.transform.position + new Vector3(2f, 2f);
        Engine.Frame(Program.FrameLength);
    }

    /// <summary>Flies a rocket into the plane and runs the frame.</summary>
    protected static void HitThePlane()
    {
        WaitForRockets(1);
        game.rockets[0].transform.position = player.transform.position;
        Engine.Frame(Program.FrameLength);
    }

    /// <summary>A round from the start button to the end screen, declining the second chance.</summary>
    protected void PlayRoundToTheEnd()
    {
        Type("start");
        HitThePlane();
        Type("decline");
    }
}
