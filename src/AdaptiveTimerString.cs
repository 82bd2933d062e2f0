/*
 * Formats a TimeSpan as H:MM:SS when it holds at least one hour, else as M:SS, with any negative
 * part shown as zero.
 */
using System;
using UnityEngine;

public static class AdaptiveTimerString {
    public static string GetFormarTimerString(TimeSpan timer) {
        string badgeTimer;

        if (timer.Hours > 0 || timer.Days > 0) {
            // Days fold into the hour count, so 1 day 2 h 5 min 3 s gives "26:05:03".
            int totalHours = timer.Hours + timer.Days * 24;
            badgeTimer = string.Format("{0:0}:{1:00}:{2:00}", ClampZero(totalHours), ClampZero(timer.Minutes), ClampZero(timer.Seconds));
        } else {
            badgeTimer = string.Format("{0:0}:{1:00}", ClampZero(timer.Minutes), ClampZero(timer.Seconds));
        }
        return badgeTimer;
    }

    static int ClampZero(int val) {
        return Mathf.Clamp(val, 0, val);
    }
}
