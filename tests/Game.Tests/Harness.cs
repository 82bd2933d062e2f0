using System.Collections;
using System.Diagnostics;
using GameServer;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the engine stand-in's frames for the tests, and the game-server stand-in in-process on a free
/// loopback port that GAME_SERVER points the game at.
/// </summary>
static class Harness
{
    static WebApplication server;

    /// <summary>A fresh engine (the stand-in's own reset), a new device and data folder, and the server.</summary>
    public static void NewDevice(string device, string serverAddress = null)
    {
        server ??= GameServerHost.Start(0);
        Environment.SetEnvironmentVariable("GAME_SERVER", serverAddress ?? server.Urls.First().TrimEnd('/'));
        Environment.SetEnvironmentVariable("GAME_DEVICE_ID", device + "-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")));
        Engine.Reset();
    }

    /// <summary>Starts the game as the player does: every scene and prefab registered, the loading scene first (or GAME_SCENE's).</summary>
    public static void Launch(string scene = SceneManagerScript.LoadingSceneName)
    {
        Player.Registry.RegisterAll();
        UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
    }

    public static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

    /// <summary>Steps frames until done() holds; paced frames take real time (30 a second).</summary>
    public static bool RunUntil(Func<bool> done, double seconds = 20, bool paced = false)
    {
        var clock = Stopwatch.StartNew();
        while (!done())
        {
            if (clock.Elapsed.TotalSeconds > seconds)
            {
                return false;
            }
            Engine.Frame();
            Thread.Sleep(paced ? 33 : 1);
        }
        return true;
    }

    /// <summary>Steps the given number of frames.</summary>
    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Frame();
            Thread.Sleep(1);
        }
    }

    /// <summary>Runs a coroutine on the host to its end.</summary>
    public static void Run(MonoBehaviour host, IEnumerator routine)
    {
        bool finished = false;
        host.StartCoroutine(Then(routine, () => finished = true));
        Assert.True(RunUntil(() => finished), "the coroutine did not finish");
    }

    static IEnumerator Then(IEnumerator routine, Action after)
    {
        yield return routine;
        after();
    }
}
