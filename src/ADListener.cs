using System;
using GoogleMobileAds.Api;

/// <summary>
/// A set of ad event handlers that ADManager attaches to an ad and later detaches again. Unset
/// handlers stay null and are skipped.
/// </summary>
public class ADListener
{
    public EventHandler<EventArgs> OnAdLoaded;
    public EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
    public EventHandler<EventArgs> OnAdOpening;
    public EventHandler<EventArgs> OnAdStarted;
    public EventHandler<Reward> OnAdRewarded;
    public EventHandler<EventArgs> OnAdClosed;
    public EventHandler<EventArgs> OnAdLeavingApplication;
}
