// Stand-in for the Facebook SDK for Unity (Facebook.Unity: FB, FB.Mobile, AccessToken, result types): init and
// login as the local player (env GAME_PLAYER), invite and share report success. Not the SDK itself.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    /// <summary>
    /// Logs in, shares and invites without any dialog or network call, and its answers come back as
    /// successes on the next frame, whereas the real SDK shows Facebook's dialogs and can return
    /// errors or cancellations.
    /// </summary>
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }
    public interface ILoginResult : IResult { }
    public interface IShareResult : IResult { }
    public interface IAppInviteResult : IResult { }
    public interface IGraphResult : IResult { }

    /// <summary>A successful answer: no error, not cancelled.</summary>
    internal sealed class Result : ILoginResult, IShareResult, IAppInviteResult
    {
        internal Result(IDictionary<string, object> data)
        {
            ResultDictionary = data;
            var parts = new List<string>();
            foreach (var kv in data) parts.Add("\"" + kv.Key + "\":" + (kv.Value is bool b ? (b ? "true" : "false") : "\"" + kv.Value + "\""));
            RawResult = "{" + string.Join(",", parts) + "}";
        }
        /// <summary>
        /// Error is always null and Cancelled always false in this stub, whereas the real SDK
        /// reports failed or cancelled requests through them.
        /// </summary>
        public string Error => null;
        public IDictionary<string, object> ResultDictionary { get; }
        public string RawResult { get; }
        public bool Cancelled => false;
    }

    public class AccessToken
    {
        internal readonly string token;
        internal AccessToken(string userId) { UserId = userId; token = "fbtoken-" + userId + "-" + Guid.NewGuid().ToString("N"); }
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string UserId { get; }
    }

    public sealed class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        /// <summary>Initialized on the next frame, then onInitComplete.</summary>
        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            Engine.Post(() =>
            {
                IsInitialized = true;
                Debug.Log("[standin] facebook init");
                onInitComplete?.Invoke();
            });
        }

        public static void ActivateApp() => Debug.Log("[standin] facebook activate app");

        /// <summary>Logs in on the next frame as the player named by env GAME_PLAYER (default "player1"), with a fresh token.</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            Engine.Post(() =>
            {
                var name = Environment.GetEnvironmentVariable("GAME_PLAYER");
                var token = new AccessToken(string.IsNullOrEmpty(name) ? "player1" : name);
                AccessToken.CurrentAccessToken = token;
                Debug.Log("[standin] facebook login " + token.UserId + " (" + string.Join(", ", permissions ?? new string[0]) + ")");
                callback?.Invoke(new Result(new Dictionary<string, object> { { "user_id", token.UserId }, { "access_token", token.token } }));
            });
        }

        public static void LogOut()
        {
            if (AccessToken.CurrentAccessToken != null) Debug.Log("[standin] facebook logout " + AccessToken.CurrentAccessToken.UserId);
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>Reports a posted share on the next frame.</summary>
        public static void ShareLink(Uri contentURL, string contentTitle, string contentDescription, Uri photoURL, FacebookDelegate<IShareResult> callback)
        {
            Debug.Log("[standin] facebook share link " + contentURL + " \"" + contentTitle + "\"");
            Engine.Post(() => callback?.Invoke(new Result(new Dictionary<string, object> { { "postId", Guid.NewGuid().ToString("N") } })));
        }

        public sealed class Mobile
        {
            /// <summary>Reports a completed invite on the next frame.</summary>
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl, FacebookDelegate<IAppInviteResult> callback)
            {
                Debug.Log("[standin] facebook app invite " + appLinkUrl);
                Engine.Post(() => callback?.Invoke(new Result(new Dictionary<string, object> { { "didComplete", true } })));
            }
        }
    }
}
