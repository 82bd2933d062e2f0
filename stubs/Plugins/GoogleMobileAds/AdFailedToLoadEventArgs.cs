// Stand-in for the mobile ads SDK's load-failure event arguments (GoogleMobileAds.Api.AdFailedToLoadEventArgs).
using System;

namespace GoogleMobileAds.Api
{
    public class AdFailedToLoadEventArgs : EventArgs
    {
    }
}
