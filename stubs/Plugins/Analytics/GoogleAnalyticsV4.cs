// Stand-in for the web analytics plugin (GoogleAnalyticsV4): events are logged to standard error.
using System;

public class GoogleAnalyticsV4
{
    public static GoogleAnalyticsV4 instance = new GoogleAnalyticsV4();

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Console.Error.WriteLine("[Analytics stand-in] " + eventCategory + " ; " + eventAction + " ; " + eventLabel + " ; " + value);
    }
}
