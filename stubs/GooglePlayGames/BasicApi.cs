// Stand-in for the Google Play Games plugin's BasicApi types (client configuration, leaderboard queries and
// results, status codes): plain data. Not the plugin itself.
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        internal readonly List<string> scopes;
        PlayGamesClientConfiguration(List<string> scopes) { this.scopes = scopes; }

        public class Builder
        {
            readonly List<string> scopes = new List<string>();
            public Builder AddOauthScope(string scope) { scopes.Add(scope); return this; }
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration(new List<string>(scopes));
        }
    }

    public enum LeaderboardStart { TopScores = 1, PlayerCentered = 2 }
    public enum LeaderboardCollection { Public = 1, Social = 2 }
    public enum LeaderboardTimeSpan { Daily = 1, Weekly = 2, AllTime = 3 }
    /// <summary>At or below Success is a success.</summary>
    public enum CommonStatusCodes { Success = 0, SignInRequired = 4 }

    public class LeaderboardScoreData
    {
        public IScore[] Scores { get; internal set; } = new IScore[0];
        /// <summary>The signed-in player's entry (value 0, rank 0 when the player has no score).</summary>
        public IScore PlayerScore { get; internal set; }
        /// <summary>Set when more rows remain after this page.</summary>
        public ScorePageToken NextPageToken { get; internal set; }
    }

    /// <summary>Where the next page of a leaderboard query starts.</summary>
    public class ScorePageToken
    {
        internal readonly string leaderboardId;
        internal readonly LeaderboardCollection collection;
        internal readonly LeaderboardTimeSpan timeSpan;
        internal readonly int offset;
        internal ScorePageToken(string leaderboardId, LeaderboardCollection collection, LeaderboardTimeSpan timeSpan, int offset)
        {
            this.leaderboardId = leaderboardId; this.collection = collection; this.timeSpan = timeSpan; this.offset = offset;
        }
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    /// <summary>The game imports this namespace but calls nothing in it.</summary>
    internal static class Namespace { }
}
