// Stand-in for the Google Play Games plugin's PlayGamesPlatform: sign-in as the local player (env GAME_PLAYER),
// server auth codes the backend stand-in accepts, leaderboards kept in memory. Not the plugin itself.
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform instance;
        /// <summary>leaderboard id → one best entry per player, in report order.</summary>
        static readonly Dictionary<string, List<PlayGamesScore>> boards = new Dictionary<string, List<PlayGamesScore>>();
        /// <summary>player id → name, for every player who signed in here.</summary>
        static readonly Dictionary<string, string> players = new Dictionary<string, string>();
        readonly PlayGamesLocalUser user = new PlayGamesLocalUser();
        internal PlayGamesClientConfiguration configuration;

        public static PlayGamesPlatform Instance => instance ?? (instance = new PlayGamesPlatform());
        public static bool DebugLogEnabled { get; set; }
        public static void InitializeInstance(PlayGamesClientConfiguration configuration) => Instance.configuration = configuration;
        /// <summary>Makes this the social platform: UnityEngine.Social.Active.</summary>
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser => user;

        /// <summary>Next frame, silent or not: fails while the device is offline, else succeeds as the player named by
        /// env GAME_PLAYER (default "player1").</summary>
        public void Authenticate(Action<bool> callback, bool silent)
        {
            Engine.Post(() =>
            {
                if (!Application.NetworkOn)
                {
                    Debug.Log("[standin] play games sign-in failed: no network");
                    callback?.Invoke(false);
                    return;
                }
                var name = Environment.GetEnvironmentVariable("GAME_PLAYER");
                user.signedIn = string.IsNullOrEmpty(name) ? "player1" : name;
                players[user.signedIn] = user.signedIn;
                Debug.Log("[standin] play games sign-in " + user.signedIn);
                callback?.Invoke(true);
            });
        }

        public void SignOut()
        {
            if (user.signedIn != null) Debug.Log("[standin] play games sign-out " + user.signedIn);
            user.signedIn = null;
        }

        /// <summary>Next frame: Success and a fresh one-use code "authcode-&lt;playerId&gt;-&lt;guid&gt;", or SignInRequired.</summary>
        public void GetServerAuthCode(Action<CommonStatusCodes, string> callback)
        {
            var id = user.signedIn;
            var code = id == null ? null : "authcode-" + id + "-" + Guid.NewGuid().ToString("N");
            if (code != null) Debug.Log("[standin] play games server auth code " + code);
            Engine.Post(() => callback?.Invoke(code == null ? CommonStatusCodes.SignInRequired : CommonStatusCodes.Success, code));
        }

        /// <summary>Keeps the player's best score on that leaderboard; fails when no one is signed in.</summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            var id = user.signedIn;
            if (id == null)
            {
                Debug.Log("[standin] play games report score " + score + " to " + board + " failed: not signed in");
                Engine.Post(() => callback?.Invoke(false));
                return;
            }
            if (!boards.TryGetValue(board, out var list)) boards[board] = list = new List<PlayGamesScore>();
            var mine = list.FirstOrDefault(s => s.userID == id);
            if (mine == null) list.Add(new PlayGamesScore(id, score));
            else if (score > mine.value) mine.value = score;
            Debug.Log("[standin] play games report score " + score + " to " + board + " as " + id);
            Engine.Post(() => callback?.Invoke(true));
        }

        /// <summary>Next frame: a page of the scores sorted by value (best first) with ranks; the time span is not told apart.
        /// PlayerCentered starts the page around the player's row, or at the top when the player has no score; Social holds only the player.</summary>
        public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection, LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
        {
            Engine.Post(() =>
            {
                var all = Ranked(leaderboardId, collection);
                var from = start == LeaderboardStart.PlayerCentered ? Math.Max(0, all.FindIndex(s => s.userID == user.signedIn) - (rowCount - 1) / 2) : 0;
                callback?.Invoke(Page(new ScorePageToken(leaderboardId, collection, timeSpan, from), rowCount));
            });
        }

        public void LoadMoreScores(ScorePageToken token, int rowCount, Action<LeaderboardScoreData> callback)
        {
            Engine.Post(() => callback?.Invoke(token == null ? new LeaderboardScoreData() : Page(token, rowCount)));
        }

        /// <summary>Next frame: the profiles of the ids that are known players, in the order asked.</summary>
        public void LoadUsers(string[] userIds, Action<IUserProfile[]> callback)
        {
            Engine.Post(() => callback?.Invoke((userIds ?? new string[0]).Where(id => id != null && players.ContainsKey(id))
                .Select(id => (IUserProfile)new PlayGamesUserProfile(id, players[id])).ToArray()));
        }

        public void ShowLeaderboardUI() => Debug.Log("[standin] play games show leaderboard UI");

        List<PlayGamesScore> Ranked(string board, LeaderboardCollection collection)
        {
            if (user.signedIn == null || !boards.TryGetValue(board, out var list)) return new List<PlayGamesScore>();
            return list.Where(s => collection == LeaderboardCollection.Public || s.userID == user.signedIn)
                .OrderByDescending(s => s.value).Select((s, i) => new PlayGamesScore(s.userID, s.value) { rank = i + 1 }).ToList();
        }

        LeaderboardScoreData Page(ScorePageToken token, int rowCount)
        {
            if (user.signedIn == null) return new LeaderboardScoreData();
            var all = Ranked(token.leaderboardId, token.collection);
            var rows = Math.Max(rowCount, 0);
            var next = token.offset + rows;
            return new LeaderboardScoreData
            {
                Scores = all.Skip(token.offset).Take(rows).ToArray<IScore>(),
                PlayerScore = all.FirstOrDefault(s => s.userID == user.signedIn) ?? new PlayGamesScore(user.signedIn, 0),
                NextPageToken = rows > 0 && next < all.Count ? new ScorePageToken(token.leaderboardId, token.collection, token.timeSpan, next) : null,
            };
        }
    }

    internal sealed class PlayGamesLocalUser : ILocalUser
    {
        /// <summary>The signed-in player's id, or null.</summary>
        internal string signedIn;
        public bool authenticated => signedIn != null;
        public string id => signedIn ?? "0";
        public string userName => signedIn ?? "";
    }

    internal sealed class PlayGamesUserProfile : IUserProfile
    {
        internal PlayGamesUserProfile(string id, string userName) { this.id = id; this.userName = userName; }
        public string id { get; }
        public string userName { get; }
    }

    internal sealed class PlayGamesScore : IScore
    {
        internal PlayGamesScore(string userID, long value) { this.userID = userID; this.value = value; }
        public string userID { get; }
        public long value { get; set; }
        public int rank { get; internal set; }
    }
}
