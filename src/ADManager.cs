/*
 * Wraps the Google Mobile Ads interstitial and rewarded-video ads in a static load-and-show API.
 * For each ad kind one ADListener is attached at a time. The Reset methods detach the handlers of
 * the listener last recorded, and the Set methods attach the new listener's non-null handlers and
 * record it, so repeated load and show calls do not stack handlers. Two flags mark a request in
 * flight, and the Safe loaders attach handlers that clear them on load or failure.
 * TryShowRewardedVideo and TryShowInterstitial show a ready ad at once; otherwise they load one
 * with a listener that shows it on arrival, while a coroutine fails the attempt after a timeout.
 */
using System.Collections;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using selrorex.Utils;
using UnityEngine;
using UnityEngine.Events;

public static class ADManager
{
    #region AdFields

    private static InterstitialAd _interstitialAD;
    private static RewardBasedVideoAd _rewardedVideoAD;

    /// <summary>
    /// The listener whose handlers are currently attached to the interstitial;
    /// ResetInterstitialHandlers detaches exactly these. It starts as an empty listener, so the
    /// first reset removes nothing.
    /// </summary>
    private static ADListener _interstitialListener;
    /// <summary>
    /// Same role for the shared rewarded-video instance, including its OnAdRewarded and OnAdStarted
    /// handlers.
    /// </summary>
    private static ADListener _rewardedVideoListener;

    /// <summary>
    /// Set when a request is issued and cleared by the handlers of a Safe loader or a TryShow load
    /// listener. A new load started while it is still true first recreates the ad and clears the
    /// flag.
    /// </summary>
    private static bool _isInterstitialLoadingNow;
    private static bool _isRewardedVideoLoadingNow;

    /// <summary>
    /// Reset to false each time a rewarded request is actually issued.
    /// </summary>
    public static bool IsRewarded;

    #endregion

    #region AdProperties

    private static string InterstitialID
    {
        get { return "YOUR_INTERSTITIAL_AD_UNIT_ID"; }
    }

    private static string RewardedVideoID
    {
        get { return "YOUR_REWARDED_VIDEO_AD_UNIT_ID"; }
    }

    /// <summary>
    /// Asks the SDK directly, so it reflects whichever interstitial object is current, including
    /// one just recreated by DestroyInterstitial.
    /// </summary>
    public static bool IsInterstitialLoaded
    {
        get { return _interstitialAD.IsLoaded(); }
    }

    public static bool IsRewardedVideoLoaded
    {
        get { return _rewardedVideoAD.IsLoaded(); }
    }

    #endregion

    /// <summary>
    /// The interstitial object is created here, and anew by DestroyInterstitial. The rewarded
    /// video is the SDK's shared instance.
    /// </summary>
    static ADManager()
    {
        _interstitialAD = new InterstitialAd(InterstitialID);
        _rewardedVideoAD = RewardBasedVideoAd.Instance;

        _interstitialListener = new ADListener();
        _rewardedVideoListener = new ADListener();
    }

    #region LoadMethods

    /// <summary>
    /// Loads with handlers whose only job is to clear the in-flight flag on either outcome. Any
    /// handlers previously attached, such as a caller's close handler, are detached in the swap.
    /// </summary>
    public static void LoadInterstitialSafe()
    {
        LoadInterstitial(new ADListener
        {
            OnAdLoaded = (sender, args) => _isInterstitialLoadingNow = false,
            OnAdFailedToLoad = (sender, args) => _isInterstitialLoadingNow = false
        });
    }

    /// <summary>
    /// With a null listener the attached handlers stay as they are. If a request is already in
    /// flight, the interstitial is destroyed and recreated so the new request goes to a fresh
    /// object. When the ad is already loaded, no request is made and the flag stays false.
    /// </summary>
    private static void LoadInterstitial(ADListener listener = null)
    {
        if (_isInterstitialLoadingNow)
        {
            DestroyInterstitial();
            _isInterstitialLoadingNow = false;
        }

        Debug.Log("[AD] LoadInterstitial");
        var ad = _interstitialAD; // set current advert for cash

        if (listener != null)
        {
            // Detach before attaching; otherwise the previous listener's handlers would also fire
            // for this load.
            ResetInterstitialHandlers();
            SetInterstitialHandlers(listener);
        }

        if (!ad.IsLoaded())
        {
            _isInterstitialLoadingNow = true;
            ad.LoadAd(new AdRequest.Builder().Build());
        }
        
        Debug.Log("[AD] LoadInterstitial done");
    }

    /// <summary>
    /// Only handlers recorded in _interstitialListener are removed; handlers added to the ad some
    /// other way stay attached. After DestroyInterstitial the record still names handlers of the
    /// old object, and removing them from the new one changes nothing.
    /// </summary>
    private static void ResetInterstitialHandlers()
    {
        var ad = _interstitialAD;

        if (_interstitialListener.OnAdClosed != null)
        {
            ad.OnAdClosed -= _interstitialListener.OnAdClosed;
        }

        if (_interstitialListener.OnAdFailedToLoad != null)
        {
            ad.OnAdFailedToLoad -= _interstitialListener.OnAdFailedToLoad;
        }

        if (_interstitialListener.OnAdLeavingApplication != null)
        {
            ad.OnAdLeavingApplication -= _interstitialListener.OnAdLeavingApplication;
        }

        if (_interstitialListener.OnAdLoaded != null)
        {
            ad.OnAdLoaded -= _interstitialListener.OnAdLoaded;
        }

        if (_interstitialListener.OnAdOpening != null)
        {
            ad.OnAdOpening -= _interstitialListener.OnAdOpening;
        }
    }

    /// <summary>
    /// Attaches each non-null handler of the interstitial's five events and records the listener,
    /// so the next reset undoes exactly this set.
    /// </summary>
    private static void SetInterstitialHandlers(ADListener listener)
    {
        var ad = _interstitialAD;

        if (listener.OnAdClosed != null)
        {
            ad.OnAdClosed += listener.OnAdClosed;
        }

        if (listener.OnAdFailedToLoad != null)
        {
            ad.OnAdFailedToLoad += listener.OnAdFailedToLoad;
        }

        if (listener.OnAdLeavingApplication != null)
        {
            ad.OnAdLeavingApplication += listener.OnAdLeavingApplication;
        }

        if (listener.OnAdLoaded != null)
        {
            ad.OnAdLoaded += listener.OnAdLoaded;
        }

        if (listener.OnAdOpening != null)
        {
            ad.OnAdOpening += listener.OnAdOpening;
        }

        _interstitialListener = listener;
    }

    public static void LoadRewardedVideoSafe()
    {
        LoadRewardVideo(new ADListener
        {
            OnAdLoaded = (sender, args) => _isRewardedVideoLoadingNow = false,
            OnAdFailedToLoad = (sender, args) => _isRewardedVideoLoadingNow = false
        });
    }

    /// <summary>
    /// Mirrors LoadInterstitial for the shared rewarded-video instance. The request passes the ad
    /// unit ID alongside the AdRequest, and the in-flight case goes through DestroyRewarded before
    /// the flag is cleared.
    /// </summary>
    private static void LoadRewardVideo(ADListener listener = null)
    {
        if (_isRewardedVideoLoadingNow)
        {
            DestroyRewarded();
            _isRewardedVideoLoadingNow = false;
        }

        Debug.Log("[AD] LoadRewardVideo");
        var ad = _rewardedVideoAD; // set current advert for cash

        if (listener != null)
        {
            ResetRewardVideoHandlers();
            SetRewardVideoHandlers(listener);
        }
        
        if (!ad.IsLoaded())
        {
            _isRewardedVideoLoadingNow = true;
            _rewardedVideoAD.LoadAd(new AdRequest.Builder().Build(), RewardedVideoID);
            IsRewarded = false;
        }

        Debug.Log("[AD] LoadRewardVideo done");
    }

    private static void ResetRewardVideoHandlers()
    {
        var ad = _rewardedVideoAD;

        if (_rewardedVideoListener.OnAdClosed != null)
        {
            ad.OnAdClosed -= _rewardedVideoListener.OnAdClosed;
        }

        if (_rewardedVideoListener.OnAdFailedToLoad != null)
        {
            ad.OnAdFailedToLoad -= _rewardedVideoListener.OnAdFailedToLoad;
        }

        if (_rewardedVideoListener.OnAdLeavingApplication != null)
        {
            ad.OnAdLeavingApplication -= _rewardedVideoListener.OnAdLeavingApplication;
        }

        if (_rewardedVideoListener.OnAdLoaded != null)
        {
            ad.OnAdLoaded -= _rewardedVideoListener.OnAdLoaded;
        }

        if (_rewardedVideoListener.OnAdOpening != null)
        {
            ad.OnAdOpening -= _rewardedVideoListener.OnAdOpening;
        }

        if (_rewardedVideoListener.OnAdRewarded != null)
        {
            ad.OnAdRewarded -= _rewardedVideoListener.OnAdRewarded;
        }

        if (_rewardedVideoListener.OnAdStarted != null)
        {
            ad.OnAdStarted -= _rewardedVideoListener.OnAdStarted;
        }
    }

    /// <summary>
    /// Like SetInterstitialHandlers, but over seven events: the five interstitial ones plus
    /// OnAdRewarded and OnAdStarted.
    /// </summary>
    private static void SetRewardVideoHandlers(ADListener listener)
    {
        var ad = _rewardedVideoAD;

        if (listener.OnAdClosed != null)
        {
            ad.OnAdClosed += listener.OnAdClosed;
        }

        if (listener.OnAdFailedToLoad != null)
        {
            ad.OnAdFailedToLoad += listener.OnAdFailedToLoad;
        }

        if (listener.OnAdLeavingApplication != null)
        {
            ad.OnAdLeavingApplication += listener.OnAdLeavingApplication;
        }

        if (listener.OnAdLoaded != null)
        {
            ad.OnAdLoaded += listener.OnAdLoaded;
        }

        if (listener.OnAdOpening != null)
        {
            ad.OnAdOpening += listener.OnAdOpening;
        }

        if (listener.OnAdRewarded != null)
        {
            ad.OnAdRewarded += listener.OnAdRewarded;
        }

        if (listener.OnAdStarted != null)
        {
            ad.OnAdStarted += listener.OnAdStarted;
        }

        _rewardedVideoListener = listener;
    }

    /// <summary>
    /// Builds one flag-clearing listener per ad kind, so each handler clears only its own flag.
    /// </summary>
    public static void LoadBothSafe()
    {
        var interstitialWork = new ADListener
        {
            OnAdLoaded = (sender, args) => _isInterstitialLoadingNow = false,
            OnAdFailedToLoad = (sender, args) => _isInterstitialLoadingNow = false
        };

        var rewardedVideoWork = new ADListener
        {
            OnAdLoaded = (sender, args) => _isRewardedVideoLoadingNow = false,
            OnAdFailedToLoad = (sender, args) => _isRewardedVideoLoadingNow = false
        };
        
        LoadBoth(interstitialWork, rewardedVideoWork);
    }

    /// <summary>
    /// Loads the interstitial first, then the rewarded video; the calls are independent, and a null
    /// listener leaves that ad's handlers unchanged.
    /// </summary>
    private static void LoadBoth(ADListener interstitialListener = null, ADListener rewardedVideoListener = null)
    {
        LoadInterstitial(interstitialListener);
        LoadRewardVideo(rewardedVideoListener);
    }

    #endregion

    #region ShowMethod

    /// <summary>
    /// Requires a non-null listener. When nothing is loaded, failure goes straight to the listener
    /// with empty event args and the ad's attached handlers are left untouched. Otherwise the
    /// listener replaces them before Show, so only its handlers fire from then on.
    /// </summary>
    public static void ShowInterstitial(ADListener listener)
    {
        var ad = _interstitialAD;

        if (!ad.IsLoaded())
        {
            if (listener.OnAdFailedToLoad != null)
            {
                listener.OnAdFailedToLoad(ad, new AdFailedToLoadEventArgs());
            }

            return;
        }

        ResetInterstitialHandlers();
        SetInterstitialHandlers(listener);
        ad.Show();
    }

    /// <summary>
    /// Same contract as ShowInterstitial, applied to the rewarded video.
    /// </summary>
    public static void ShowRewardVideo(ADListener listener)
    {
        var ad = _rewardedVideoAD;
       
        if (!ad.IsLoaded())
        {
            if (listener.OnAdFailedToLoad != null)
            {
                listener.OnAdFailedToLoad(ad, new AdFailedToLoadEventArgs());
            }
          
            return;
        }

        ResetRewardVideoHandlers();
        SetRewardVideoHandlers(listener);
        ad.Show();
    }

    #endregion

    #region DestroyMethods

    public static void DestroyInterstitial()
    {
        _interstitialAD.Destroy();
        // A destroyed ad loads and shows no more, so a new one takes its place.
        _interstitialAD = new InterstitialAd(InterstitialID);
    }

    public static void DestroyRewarded()
    {
    }

    #endregion

    /// <summary>
    /// Returns the timeout coroutine when a load is needed, and null when the ad was already loaded
    /// and shown at once. loadingAborted is shared with the caller; once it reads true, results
    /// that arrive later are not shown.
    /// </summary>
    public static Coroutine TryShowRewardedVideo(
        MonoBehaviour coroutineHoster,
        UnityAction onRewarded, UnityAction onAborted, UnityAction onFailed,
        Ref<bool> loadingAborted, int timeout = 10)
    {
        GameAnalytics.Analytics.ADMotivated(GameAnalytics.Analytics.MotivatedAD.requested);
        GameAnalytics.AnalyticsV2.Motivated(GameAnalytics.AnalyticsV2.ADEType.Requested);
        
        // Captured by both handlers of defaultListener, so the close handler can tell a video
        // watched to its reward from one closed early.
        var rewarded = false;
        var defaultListener = new ADListener
        {
            OnAdRewarded = (_, __) =>
            {
                rewarded = true;
                GameManagersScript.CloseLoadinghadow();
                onRewarded();
                GameAnalytics.Analytics.ADMotivated(GameAnalytics.Analytics.MotivatedAD.rewarded);
                GameAnalytics.AnalyticsV2.Motivated(GameAnalytics.AnalyticsV2.ADEType.Rewarded);
            },
            OnAdClosed = (_, __) =>
            {
                GameManagersScript.CloseLoadinghadow();
                // A video watched to the end closes after its reward; that close is no abort.
                if (rewarded)
                {
                    return;
                }
                onAborted();
                GameAnalytics.Analytics.ADMotivated(GameAnalytics.Analytics.MotivatedAD.aborted);
                GameAnalytics.AnalyticsV2.Motivated(GameAnalytics.AnalyticsV2.ADEType.Aborted);
            }
        };

        if (IsRewardedVideoLoaded)
        {
            ShowRewardVideo(defaultListener);
        }
        else
        {
            GameManagersScript.ShowLoadingShadow();
            
            // True means no load result has arrived yet. Either result handler sets it false, so
            // the timeout coroutine then ends without acting.
            var loadTimeout = Utils.Ref<bool>(true);
            
            var expectListener = new ADListener
            {
                OnAdFailedToLoad = (_, __) =>
                {
                    // This listener replaces the Safe flag-clearing handlers, so it has to clear
                    // the in-flight flag itself.
                    _isRewardedVideoLoadingNow = false;
                    loadTimeout.Set(false);

                    // If the timeout already fired, onFailed has run and the shadow is closed, so
                    // both are skipped here; the failure is still logged.
                    if (!loadingAborted)
                    {
                        GameManagersScript.CloseLoadinghadow();
                        onFailed();
                    }

                    GameAnalytics.Analytics.ADMotivated(GameAnalytics.Analytics.MotivatedAD.failed);
                    GameAnalytics.AnalyticsV2.Motivated(GameAnalytics.AnalyticsV2.ADEType.Failed);
                },

                OnAdLoaded = (_, __) =>
                {
                    _isRewardedVideoLoadingNow = false;
                    loadTimeout.Set(false);

                    // A video that arrives after the timeout is not shown, and the attempt is
                    // logged as failed.
                    if (loadingAborted)
                    {
                        GameAnalytics.Analytics.ADMotivated(GameAnalytics.Analytics.MotivatedAD.failed);
                        GameAnalytics.AnalyticsV2.Motivated(GameAnalytics.AnalyticsV2.ADEType.Failed);
                    }
                    else
                    {
                        // Swaps expectListener for defaultListener before showing, so reward and
                        // close reach the caller's callbacks.
                        ShowRewardVideo(defaultListener);
                    }
                }
            };

            LoadRewardVideo(expectListener);
            // Example: with the default timeout of 10, if neither result arrives within 10
            // seconds, the coroutine sets loadingAborted, then calls onFailed and closes the
            // shadow.
            return coroutineHoster.StartCoroutine(AbortAdLoading(loadingAborted, loadTimeout, () =>
            {
                onFailed();
                GameManagersScript.CloseLoadinghadow();
            }, timeout));
        }

        return null;
    }

    public static Coroutine TryShowInterstitial(
        MonoBehaviour coroutineHoster,
        UnityAction onClosed, UnityAction onFailed,
        Ref<bool> loadingAborted, int timeout = 10)
    {
        // Logged once per attempt, whether the ad is shown at once or has to be loaded first.
        GameAnalytics.Analytics.ADUnmotivated();
        GameAnalytics.AnalyticsV2.Unmotivated();
        
        var defaultListener = new ADListener
        {
            OnAdClosed = (_, __) =>
            {
                GameManagersScript.CloseLoadinghadow();
                // The shown ad is spent: a new one loads with the handlers that clear the
                // in-flight flag.
                DestroyInterstitial();
                LoadInterstitialSafe();
                onClosed();
            }
        };

        if (IsInterstitialLoaded)
        {
            ShowInterstitial(defaultListener);
        }
        else
        {
            GameManagersScript.ShowLoadingShadow();
            
            // True until a load result arrives; the coroutine acts only while it stays true.
            var loadTimeout = Utils.Ref<bool>(true);
            
            var expectListener = new ADListener
            {
                OnAdFailedToLoad = (_, __) =>
                {
                    // As on the rewarded path, this listener displaces the Safe handlers, so it
                    // clears the flag itself.
                    _isInterstitialLoadingNow = false;
                    loadTimeout.Set(false);

                    if (!loadingAborted)
                    {
                        GameManagersScript.CloseLoadinghadow();
                        onFailed();
                    }
                },

                OnAdLoaded = (_, __) =>
                {
                    _isInterstitialLoadingNow = false;
                    loadTimeout.Set(false);

                    // Unlike the rewarded path, a late interstitial is ignored without logging
                    // anything.
                    if (!loadingAborted)
                    {
                        ShowInterstitial(defaultListener);
                    }
                }
            };
            
            LoadInterstitial(expectListener);
            return coroutineHoster.StartCoroutine(AbortAdLoading(loadingAborted, loadTimeout,
                () =>
                {
                    GameManagersScript.CloseLoadinghadow();
                    onFailed();
                }, timeout));
        }

        return null;
    }

    /// <summary>
    /// Waits timeout seconds of scaled game time, as WaitForSeconds does, so a zero time scale
    /// holds it.
    /// </summary>
    private static IEnumerator AbortAdLoading(
        Ref<bool> loadingAborted,
        Ref<bool> abortWhenTimeout,
        UnityAction onAborted,
        int timeout = 10)
    {
        yield return new WaitForSeconds(timeout);

        // False means a load result came first, so the attempt was already settled.
        if (!abortWhenTimeout)
        {
            yield break;
        }

        // Set before onAborted runs, so any handler firing afterwards sees the abort.
        loadingAborted.Set(true);
        onAborted();
    }
}
