using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One leaderboard row: rank, name and score texts; the player's own row shows its highlight.
/// </summary>
public class PlayerLeaderboards : MonoBehaviour
{
    public Text mRankText;
    public Text mNameText;
    public Text mScoreText;
    public GameObject mMyRowHighlight;

    /// <summary>
    /// A rank of 0 or less (no score yet) shows as "-". The score is shown as given, e.g. "-----".
    /// </summary>
    public void SetInfo(int rank, string name, string score, bool isMe)
    {
        mRankText.text = rank > 0 ? rank.ToString() : "-";
        mNameText.text = name;
        mScoreText.text = score;
        mMyRowHighlight.SetActive(isMe);
    }
}
