// Stand-in for the Tapdaq ads SDK (namespace Tapdaq): Init raises the config-loaded callback next frame; an
// interstitial or "more apps" load becomes ready next frame and raises AdAvailable (AdNotAvailable while the
// device network is off); a show raises AdClosed half a second later. Each step prints "[standin] ad tapdaq ...".
// Not the SDK.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Tapdaq
{
    public static class AdManager
    {
        const string Interstitial = "INTERSTITIAL", MoreApps = "MORE_APPS";
        static readonly HashSet<string> readyInterstitials = new HashSet<string>();
        static bool moreAppsReady;

        public static void Init()
        {
            Console.WriteLine("[standin] ad tapdaq init");
            AdTimer.After(0f, TDCallbacks.OnConfigLoaded);
        }

        public static void LoadInterstitial(string tag)
        {
            Console.WriteLine("[standin] ad tapdaq load interstitial " + tag);
            AdTimer.After(0f, () => Deliver(Interstitial, tag, () => readyInterstitials.Add(tag)));
        }

        public static bool IsInterstitialReady(string tag) => readyInterstitials.Contains(tag);

        public static void ShowInterstitial(string tag)
        {
            if (!readyInterstitials.Remove(tag))
            {
                Console.WriteLine("[standin] ad tapdaq show interstitial " + tag + ": not ready");
                return;
            }
            Console.WriteLine("[standin] ad tapdaq show interstitial " + tag);
            // No ad is drawn here, so AdClosed simply follows half a second later; the real SDK
            // displays the ad and raises AdClosed only when the user dismisses it.
            Close(Interstitial, tag);
        }

        public static void LoadMoreAppsWithConfig(TDMoreAppsConfig config)
        {
            Console.WriteLine("[standin] ad tapdaq load more apps \"" + config.headerText + "\"");
            AdTimer.After(0f, () => Deliver(MoreApps, "", () => moreAppsReady = true));
        }

        public static bool IsMoreAppsReady() => moreAppsReady;

        public static void ShowMoreApps()
        {
            if (!moreAppsReady)
            {
                Console.WriteLine("[standin] ad tapdaq show more apps: not ready");
                return;
            }
            moreAppsReady = false;
            Console.WriteLine("[standin] ad tapdaq show more apps");
            Close(MoreApps, "");
        }

        static void Deliver(string adType, string tag, Action markReady)
        {
            if (!Application.NetworkOn)
            {
                Console.WriteLine("[standin] ad tapdaq " + Name(adType, tag) + " not available: no connection");
                TDCallbacks.OnAdNotAvailable(new TDAdEvent(adType, "No connection", tag));
                return;
            }
            markReady();
            Console.WriteLine("[standin] ad tapdaq " + Name(adType, tag) + " available");
            TDCallbacks.OnAdAvailable(new TDAdEvent(adType, "Ad available", tag));
        }

        static string Name(string adType, string tag) => tag == "" ? adType : adType + " " + tag;

        static void Close(string adType, string tag) => AdTimer.After(0.5f, () =>
        {
            Console.WriteLine("[standin] ad tapdaq " + Name(adType, tag) + " closed");
            TDCallbacks.OnAdClosed(new TDAdEvent(adType, "Ad closed", tag));
        });
    }

    /// <summary>The SDK's callbacks, as static events.</summary>
    public static class TDCallbacks
    {
        public static event Action TapdaqConfigLoaded;
        public static event Action<TDAdEvent> AdAvailable;
        public static event Action<TDAdEvent> AdNotAvailable;
        public static event Action<TDAdEvent> AdClosed;

        internal static void OnConfigLoaded() => TapdaqConfigLoaded?.Invoke();
        internal static void OnAdAvailable(TDAdEvent e) => AdAvailable?.Invoke(e);
        internal static void OnAdNotAvailable(TDAdEvent e) => AdNotAvailable?.Invoke(e);
        internal static void OnAdClosed(TDAdEvent e) => AdClosed?.Invoke(e);
    }

    public class TDAdEvent
    {
        public string adType;
        public string message;
        public string tag;
        internal TDAdEvent(string adType, string message, string tag) { this.adType = adType; this.message = message; this.tag = tag; }
    }

    /// <summary>The "more apps" page's texts and colours: nothing is drawn, so the colours are not kept.</summary>
    public class TDMoreAppsConfig
    {
        public string headerText;
        public string installedAppButtonText;

        public void SetHeaderTextColor(Color c) { }
        public void SetHeaderColor(Color c) { }
        public void SetHeaderCloseButtonColor(Color c) { }
        public void SetBackgroundColor(Color c) { }
        public void SetAppNameColor(Color c) { }
        public void SetAppButtonColor(Color c) { }
        public void SetAppButtonTextColor(Color c) { }
        public void SetInstalledAppButtonColor(Color c) { }
        public void SetInstalledAppButtonTextColor(Color c) { }
    }
}
