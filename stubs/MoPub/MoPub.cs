// Stand-in for the MoPub ads SDK's Unity plugin (MoPub calls, MoPubManager events): an interstitial request
// loads on the next frame (fails while the device network is off); a show raises shown, then dismissed half a
// second later. Each step prints "[standin] ad mopub ...". Not the SDK.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class MoPub
{
    static readonly HashSet<string> loaded = new HashSet<string>();

    /// <summary>The Android plugin's set-up of its interstitial units: nothing to set up here, so it only prints.</summary>
    public static void loadInterstitialPluginsForAdUnits(string[] adUnitIds)
    {
        Console.WriteLine("[standin] ad mopub init interstitial units " + string.Join(",", adUnitIds));
    }

    public static void requestInterstitialAd(string adUnitId)
    {
        Console.WriteLine("[standin] ad mopub request interstitial " + adUnitId);
        AdTimer.After(0f, () =>
        {
            if (!Application.NetworkOn)
            {
                Console.WriteLine("[standin] ad mopub interstitial failed " + adUnitId + ": no connection");
                MoPubManager.OnInterstitialFailed("NETWORK_NO_FILL");
                return;
            }
            loaded.Add(adUnitId);
            Console.WriteLine("[standin] ad mopub interstitial loaded " + adUnitId);
            MoPubManager.OnInterstitialLoaded(adUnitId);
        });
    }

    public static void showInterstitialAd(string adUnitId)
    {
        if (!loaded.Remove(adUnitId))
        {
            Console.WriteLine("[standin] ad mopub show interstitial " + adUnitId + ": not loaded");
            return;
        }
        Console.WriteLine("[standin] ad mopub show interstitial " + adUnitId);
        AdTimer.After(0f, () => MoPubManager.OnInterstitialShown(adUnitId));
        AdTimer.After(0.5f, () =>
        {
            Console.WriteLine("[standin] ad mopub interstitial dismissed " + adUnitId);
            MoPubManager.OnInterstitialDismissed(adUnitId);
        });
    }

    public static void destroyBanner(string adUnitId)
    {
        Console.WriteLine("[standin] ad mopub destroy banner " + adUnitId);
    }
}

/// <summary>The plugin's callbacks, as static events (the SDK raises them from its manager object).</summary>
public static class MoPubManager
{
    public static event Action<string> onInterstitialLoadedEvent;
    public static event Action<string> onInterstitialFailedEvent;
    public static event Action<string> onInterstitialShownEvent;
    public static event Action<string> onInterstitialDismissedEvent;
    // Raised by nothing here: no ad is clicked or expires, and no banner is created.
    public static event Action<string> onInterstitialClickedEvent;
    public static event Action<string> onInterstitialExpiredEvent;
    public static event Action<float> onAdLoadedEvent;
    public static event Action<string> onAdFailedEvent;
    public static event Action<string> onAdClickedEvent;
    public static event Action<string> onAdExpandedEvent;
    public static event Action<string> onAdCollapsedEvent;

    internal static void OnInterstitialLoaded(string adUnitId) => onInterstitialLoadedEvent?.Invoke(adUnitId);
    internal static void OnInterstitialFailed(string errorCode) => onInterstitialFailedEvent?.Invoke(errorCode);
    internal static void OnInterstitialShown(string adUnitId) => onInterstitialShownEvent?.Invoke(adUnitId);
    internal static void OnInterstitialDismissed(string adUnitId) => onInterstitialDismissedEvent?.Invoke(adUnitId);
}
