// Stand-in for the Fyber ads SDK's Unity plugin (namespace FyberPlugin): a rewarded-video request raises
// AdAvailable next frame (RequestFail while the device network is off); starting the ad raises AdStarted, then
// AdFinished with "CLOSE_FINISHED" half a second later. Each step prints "[standin] ad fyber ...". Not the SDK.
using System;
using UnityEngine;

namespace FyberPlugin
{
    public enum AdFormat { REWARDED_VIDEO, INTERSTITIAL }
    public enum AdStatus { OK, Error }

    /// <summary>The SDK start: Fyber.With(appId).WithSecurityToken(token).Start(); it only prints.</summary>
    public class Fyber
    {
        readonly string appId;
        string securityToken;
        Fyber(string appId) { this.appId = appId; }

        public static Fyber With(string appId) => new Fyber(appId);
        public Fyber WithSecurityToken(string token) { securityToken = token; return this; }
        public void Start() => Console.WriteLine("[standin] ad fyber start " + appId + (string.IsNullOrEmpty(securityToken) ? "" : " (token set)"));
    }

    public class RewardedVideoRequester
    {
        public static RewardedVideoRequester Create() => new RewardedVideoRequester();

        /// <summary>The SDK's own "you earned a reward" toast: nothing is shown here either way.</summary>
        public RewardedVideoRequester NotifyUserOnCompletion(bool notify) => this;

        public void Request()
        {
            Console.WriteLine("[standin] ad fyber request rewarded video");
            AdTimer.After(0f, () =>
            {
                if (!Application.NetworkOn)
                {
                    Console.WriteLine("[standin] ad fyber request failed: no connection");
                    FyberCallback.OnRequestFail(new RequestError("CONNECTION_ERROR: no internet connection"));
                    return;
                }
                Console.WriteLine("[standin] ad fyber rewarded video available");
                FyberCallback.OnAdAvailable(new Ad(AdFormat.REWARDED_VIDEO));
            });
        }
    }

    public class Ad
    {
        bool started;
        internal Ad(AdFormat format) { AdFormat = format; }
        public AdFormat AdFormat { get; }

        /// <summary>Shows the ad: started next frame, finished ("CLOSE_FINISHED") half a second later. An ad shows once.</summary>
        public void Start()
        {
            if (started)
            {
                Console.WriteLine("[standin] ad fyber show " + AdFormat + ": already shown");
                return;
            }
            started = true;
            Console.WriteLine("[standin] ad fyber show " + AdFormat);
            AdTimer.After(0f, () => FyberCallback.OnAdStarted(this));
            AdTimer.After(0.5f, () =>
            {
                Console.WriteLine("[standin] ad fyber " + AdFormat + " finished CLOSE_FINISHED");
                FyberCallback.OnAdFinished(new AdResult(AdStatus.OK, "CLOSE_FINISHED", AdFormat));
            });
        }
    }

    public class AdResult
    {
        internal AdResult(AdStatus status, string message, AdFormat format) { Status = status; Message = message; AdFormat = format; }
        public AdStatus Status { get; }
        public string Message { get; }
        public AdFormat AdFormat { get; }
    }

    public class RequestError
    {
        internal RequestError(string description) { Description = description; }
        public string Description { get; }
    }

    /// <summary>The plugin's callbacks, as static events.</summary>
    public static class FyberCallback
    {
        public static event Action<Ad> AdAvailable;
        public static event Action<RequestError> RequestFail;
        public static event Action<Ad> AdStarted;
        public static event Action<AdResult> AdFinished;
        // Raised by nothing here: a request is either available or fails, and the SDK has no native side.
        public static event Action<AdFormat> AdNotAvailable;
        public static event Action<string> NativeError;

        internal static void OnAdAvailable(Ad ad) => AdAvailable?.Invoke(ad);
        internal static void OnRequestFail(RequestError error) => RequestFail?.Invoke(error);
        internal static void OnAdStarted(Ad ad) => AdStarted?.Invoke(ad);
        internal static void OnAdFinished(AdResult result) => AdFinished?.Invoke(result);
    }
}
