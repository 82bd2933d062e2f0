// Stand-in for the mobile ads SDK's shared rewarded video (GoogleMobileAds.Api.RewardBasedVideoAd): every load succeeds a frame later (fails with no fill, see AdEventScheduler), and a shown video is watched through and rewards.
using System;

namespace GoogleMobileAds.Api
{
    public class RewardBasedVideoAd
    {
        private static RewardBasedVideoAd instance;
        private bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        /// <summary>
        /// Never raised in this stub, unlike the SDK, which raises it when a click on the ad takes
        /// the user out of the app.
        /// </summary>
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        private RewardBasedVideoAd()
        {
        }

        public static RewardBasedVideoAd Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new RewardBasedVideoAd();
                }
                return instance;
            }
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            Console.Error.WriteLine("[Ads stand-in] Rewarded video " + adUnitId + " loading");
            AdEventScheduler.Post(() =>
            {
                if (AdEventScheduler.NoFill)
                {
                    Console.Error.WriteLine("[Ads stand-in] Rewarded video failed to load: no fill");
                    OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs());
                    return;
                }
                loaded = true;
                Console.Error.WriteLine("[Ads stand-in] Rewarded video loaded");
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public void Show()
        {
            if (!loaded)
            {
                Console.Error.WriteLine("[Ads stand-in] Rewarded video not loaded, nothing shown");
                return;
            }
            loaded = false;
            Console.Error.WriteLine("[Ads stand-in] Rewarded video shown and watched through");
            AdEventScheduler.Post(() =>
            {
                OnAdOpening?.Invoke(this, EventArgs.Empty);
                OnAdStarted?.Invoke(this, EventArgs.Empty);
                // Every shown video rewards here, whereas in the SDK the reward comes only once
                // the user has watched far enough.
                OnAdRewarded?.Invoke(this, new Reward());
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }
    }
}
