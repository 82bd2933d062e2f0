// Stand-in for UnityEngine.Application: data folder from the setting GAME_DATA_PATH, version, reachability, Quit and OpenURL
// (logged; Quit raises Application.quitting, which player/ listens to; OpenURL leaves the app and comes back a frame later).
using System;
using System.IO;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    /// <summary>The running app.</summary>
    public static class Application
    {
        public delegate void LowMemoryCallback();

        /// <summary>Raised by Quit(); the host (player/) ends the run on it.</summary>
        public static event Action quitting;

        /// <summary>Never raised here: the stand-in's device does not run low on memory.</summary>
#pragma warning disable CS0414
        public static event LowMemoryCallback lowMemory;
#pragma warning restore CS0414

        /// <summary>GAME_DATA_PATH, else a folder under the temp dir; created when missing.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Path.GetTempPath(), "game-standin-data");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string version => "1.0";

        public static string identifier => "com.standin.game";

        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            quitting?.Invoke();
        }

        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL " + url);
            Engine.LeaveAndReturn();
        }

        internal static void Reset() => lowMemory = null;
    }
}
