/*
 * Holds the leaderboard ID string constant for high scores.
 */
using UnityEngine;


public static class GPGSIds
{
    public const string leaderboard_high_scores = "YOUR_LEADERBOARD_ID";
}
