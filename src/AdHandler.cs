/*
 * Requests rewarded and interstitial ads through FGLEnhance, stops the music, and records each
 * outcome as a tracking event. ShowRewardedAd stores the caller's three callbacks and tracking
 * context in static fields. Whichever of OnRewardGranted, OnRewardDeclined or OnRewardUnavailable
 * the ad layer calls back then logs the result, restarts the music and invokes the matching stored
 * callback. Because that state is static, a second rewarded request made before the first reports
 * back replaces the first caller's callbacks. Rewarded requests and shown interstitials both
 * record the current time through sawAd.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Handles rewarded and interstitial ad requests
public class AdHandler
{

    static Action _onRewardGrantedCallback;
    static Action _onRewardDeclinedCallback;
    static Action _onRewardUnavailableCallback;

    //tracking
    static string _from;
    /// <summary>
    /// Optional extra tracking attribute; the default pair has a null Key, which trackRewardedAd
    /// treats as no extra attribute.
    /// </summary>
    static KeyValuePair<string, string> _extraData;
    const string const_DEFAULT_PLACEMENT = "default";

    public static void ShowRewardedAd (string a_from, string placement, Action a_onRewardGrantedCallback, Action a_onRewardDeclinedCallback, Action a_onRewardUnavailableCallback, KeyValuePair <string, string> a_extraData = default(KeyValuePair <string, string>)) {
        
        _onRewardGrantedCallback = a_onRewardGrantedCallback;
        _onRewardDeclinedCallback = a_onRewardDeclinedCallback;
        _onRewardUnavailableCallback = a_onRewardUnavailableCallback;
        _from = a_from;
        _extraData = a_extraData;

        // The callbacks and context are stored above, before this call, so they are already in
        // place whenever the ad layer reports an outcome.
        FGLEnhance.ShowRewardedAd( placement, OnRewardGranted, OnRewardDeclined, OnRewardUnavailable);

        SoundController.stopSound("music");

        sawAd ();
        InfluenceMedia.Inst().PostAdvertisingIDStuff("REWARDED_AD");
    }

    static void OnRewardGranted(FGLEnhance.RewardType arg1, int arg2) {

        trackRewardedAd("granted");

        restartSound();

        if (_onRewardGrantedCallback != null) {
               _onRewardGrantedCallback ();
        }
    }

    static void OnRewardDeclined() { 

        trackRewardedAd("declined");

        restartSound();

        if (_onRewardDeclinedCallback != null) {
            _onRewardDeclinedCallback ();
        }
    }

    static void OnRewardUnavailable() { 

        trackRewardedAd("unavailable");

        restartSound();

        if (_onRewardUnavailableCallback != null) {
            _onRewardUnavailableCallback ();
        }
    }

    static void trackRewardedAd(string a_result) {
        Dictionary<string, object> attributes = new Dictionary<string, object>();
        attributes.Add("from", _from);
        attributes.Add("result", a_result);

        // With the default pair, e.g. when the caller passed no extra data, only the from and
        // result attributes are sent.
        if (_extraData.Key != null) {
            attributes.Add(_extraData.Key, _extraData.Value);
        }

        Track.Event("watched_rewarded_ad", attributes);
    }

    public static bool ShowInterstitialAd (string a_from, string placement = const_DEFAULT_PLACEMENT) {

        // When no interstitial is ready, nothing is shown, the music keeps playing and the
        // not-ready event is tracked instead; the return value tells the caller which of these
        // happened.
        if (FGLEnhance.IsInterstitialReady(placement)) {

            FGLEnhance.ShowInterstitialAd(placement);

            SoundController.stopSound("music");

            Dictionary<string, object> attributes = new Dictionary<string, object> { { "from", a_from } };
            Track.Event("watched_interstitial_ad", attributes);

            sawAd ();
            InfluenceMedia.Inst().PostAdvertisingIDStuff("INTERSTITIAL_AD");
            return true;
        } else {
            Dictionary<string, object> attributes = new Dictionary<string, object> { { "from", a_from } };
            Track.Event("interstitial_ad_not_ready", attributes);
            return false;
        }
    }

    public static void sawAd() {
        Storage.lastTimeAdSeen = DateTime.Now;
    }

    static void restartSound () {
        // Guarded so that music already playing is not started a second time.
        if (!SoundController.isSoundPlaying("music")) {
            SoundController.playSound ("music", 0, -1, 2);
        }
    }


}
