// Stand-in helper of the mobile ads SDK: raises the ad events later on the engine's frame loop, as the SDK answers asynchronously.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Runs queued ad events in the Update of a hidden object that survives scene loads, so an ad
    /// call returns before its events arrive.
    /// </summary>
    internal sealed class AdEventScheduler : MonoBehaviour
    {
        private static AdEventScheduler instance;
        private List<Action> pending = new List<Action>();

        /// <summary>
        /// The setting GAME_ADS_NO_FILL=1 stands for an ad network with no ad to give: every load fails.
        /// </summary>
        public static bool NoFill => Environment.GetEnvironmentVariable("GAME_ADS_NO_FILL") == "1";

        public static void Post(Action action)
        {
            if (instance == null)
            {
                GameObject host = new GameObject("AdsStandIn");
                DontDestroyOnLoad(host);
                instance = host.AddComponent<AdEventScheduler>();
            }
            instance.pending.Add(action);
        }

        /// <summary>
        /// Events queued while these run wait for the next frame.
        /// </summary>
        private void Update()
        {
            if (pending.Count == 0)
            {
                return;
            }
            List<Action> due = pending;
            pending = new List<Action>();
            foreach (Action action in due)
            {
                action();
            }
        }
    }
}
