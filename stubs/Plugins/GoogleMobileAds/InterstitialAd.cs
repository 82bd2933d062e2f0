// Stand-in for the mobile ads SDK's interstitial ad (GoogleMobileAds.Api.InterstitialAd): every load succeeds a frame later (fails with no fill, see AdEventScheduler), a shown ad opens and closes at once, and a destroyed ad neither loads nor shows.
using System;

namespace GoogleMobileAds.Api
{
    public class InterstitialAd
    {
        private readonly string adUnitId;
        private bool loaded;
        /// <summary>
        /// Counts loads and destroys, so a load that Destroy overtook does not report.
        /// </summary>
        private int generation;
        private bool destroyed;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void LoadAd(AdRequest request)
        {
            if (destroyed)
            {
                Console.Error.WriteLine("[Ads stand-in] Interstitial destroyed, no load");
                return;
            }
            int load = ++generation;
            Console.Error.WriteLine("[Ads stand-in] Interstitial " + adUnitId + " loading");
            AdEventScheduler.Post(() =>
            {
                if (load != generation)
                {
                    return;
                }
                if (AdEventScheduler.NoFill)
                {
                    Console.Error.WriteLine("[Ads stand-in] Interstitial failed to load: no fill");
                    OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs());
                    return;
                }
                loaded = true;
                Console.Error.WriteLine("[Ads stand-in] Interstitial loaded");
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public void Show()
        {
            if (!loaded)
            {
                Console.Error.WriteLine("[Ads stand-in] Interstitial not loaded, nothing shown");
                return;
            }
            loaded = false;
            Console.Error.WriteLine("[Ads stand-in] Interstitial shown");
            AdEventScheduler.Post(() =>
            {
                OnAdOpening?.Invoke(this, EventArgs.Empty);
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }

        public void Destroy()
        {
            generation++;
            loaded = false;
            destroyed = true;
        }
    }
}
