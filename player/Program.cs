using System.Reflection;
using UnityEngine.SceneManagement;

namespace Player
{
    /// <summary>The start: registers the scenes and prefabs, loads the loading scene (or GAME_SCENE) and runs the host loop.</summary>
    public static class Program
    {
        public static int Main()
        {
            // The game's own log (DgLog) is switched off in the game's code; the host turns its console output
            // on, so that the log reaches standard error beside the engine's.
            typeof(DgLog).GetField("enableLoggingToConsole", BindingFlags.Static | BindingFlags.NonPublic)?.SetValue(null, true);
            Registry.RegisterAll();
            // GAME_SCENE starts another registered scene, as the editor plays the scene open in it (the prototype scene).
            SceneManager.LoadScene(System.Environment.GetEnvironmentVariable("GAME_SCENE") ?? SceneManagerScript.LoadingSceneName);
            return new Host().Run();
        }
    }
}
