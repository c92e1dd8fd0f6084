// Stand-in for GGManager, the ad/analytics/time SDK wrapper the game calls (not in the tree): logs,
// shows no ads, tells the Unix time and whether the local date changed since it last looked.
using System;
using UnityEngine;

public static class GGManager
{
    const string KEY_LAST_DAY = "ggmanager_last_day";

    public static void Log(string msg) { Debug.Log(msg); }

    public static void showAD(int adId) { Debug.Log("GGManager.showAD(" + adId + "): no ad shown"); }

    /// <summary>Unix time now: seconds when bflag is true (the callers read it as seconds), else milliseconds.</summary>
    public static long GetTimeStamp(bool bflag)
    {
        long ms = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        return bflag ? ms / 1000 : ms;
    }

    /// <summary>True when the local date differs from the one seen at the last call (or on the first call).</summary>
    public static bool isNewDay()
    {
        string today = DateTime.Now.ToString("yyyy-MM-dd");
        if (PlayerPrefs.GetString(KEY_LAST_DAY) == today) return false;
        PlayerPrefs.SetString(KEY_LAST_DAY, today);
        return true;
    }
}
