// Stand-in for the mobile ads SDK's reward event arguments (GoogleMobileAds.Api.Reward).
using System;

namespace GoogleMobileAds.Api
{
    public class Reward : EventArgs
    {
    }
}
