/*
 * Holds global tap-tracking switches, with tracking on and its logging off by default.
 */
namespace GameAnalytics
{
    public static class AnalyticsSettings
    {
        public static bool TapTracker = true;
        public static bool TapTrackerLog = false;
    }
}
