// Stand-in for the FGL Enhance SDK (ads and event logging), an outside service. Events are recorded.
// A rewarded ad is shown and reported on the next frame as watched to its end (granted), or declined /
// unavailable when a test sets the flags; an interstitial is ready and shown unless a test sets it unavailable.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class FGLEnhance
{
    public enum RewardType { Coins, Reward }

    /// <summary>Stand-in switches for tests (reset by Host.Reset).</summary>
    public static bool RewardedAdAvailable = true, RewardedAdWatchedToEnd = true, InterstitialAvailable = true;
    /// <summary>Stand-in records: logged events and the placements of the ads shown ("rewarded:p" / "interstitial:p").</summary>
    public static readonly List<string> LoggedEvents = new List<string>(), ShownAds = new List<string>();

    static FGLEnhance()
    {
        Host.OnReset += () =>
        {
            RewardedAdAvailable = RewardedAdWatchedToEnd = InterstitialAvailable = true;
            LoggedEvents.Clear(); ShownAds.Clear();
        };
    }

    public static void LogEvent(string eventName) => LoggedEvents.Add(eventName);

    public static bool IsRewardedAdReady(string placement) => RewardedAdAvailable;

    public static void ShowRewardedAd(string placement, Action<RewardType, int> onRewardGranted, Action onRewardDeclined, Action onRewardUnavailable)
    {
        if (!RewardedAdAvailable) { StandIn.NextFrame(() => onRewardUnavailable?.Invoke()); return; }
        ShownAds.Add("rewarded:" + placement);
        bool watched = RewardedAdWatchedToEnd;
        StandIn.NextFrame(() => { if (watched) onRewardGranted?.Invoke(RewardType.Reward, 1); else onRewardDeclined?.Invoke(); });
    }

    public static bool IsInterstitialReady(string placement) => InterstitialAvailable;

    public static void ShowInterstitialAd(string placement) { if (InterstitialAvailable) ShownAds.Add("interstitial:" + placement); }
}
