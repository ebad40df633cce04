/*
 * Fills in one leaderboard row with rank, name and score. The local player's row gets outlines on
 * all three texts. Other rows ranked 1 to 3 get the podium colours.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardUserController : MonoBehaviour
{
    public Color mFirstPlaceColor;
    public Color mSecondPlaceColor;
    public Color mThirdPlaceColor;

    public Text mRankText;
    public Text mNameText;
    public Text mScoreText;

    void Start ()
    {
		
    }
	
    void Update ()
    {
		
    }

    public void Init(int rank, string name, long score, bool isMine = false)
    {
        mRankText.text = rank.ToString();
        mNameText.text = name;
        mScoreText.text = score.ToString();

        if (isMine)
        {
            mRankText.GetComponent<Outline>().enabled = true;
            mNameText.GetComponent<Outline>().enabled = true;
            mScoreText.GetComponent<Outline>().enabled = true;
        }
        else
        {
            // Only ranks 1, 2 and 3 pick a new colour; any other rank under 4 keeps the text's
            // current colour. The local player's row never gets a podium colour.
            if(rank < 4)
            {
                Color tempColor = mRankText.color;
                if (rank == 1) tempColor = mFirstPlaceColor;
                else if (rank == 2) tempColor = mSecondPlaceColor;
                else if (rank == 3) tempColor = mThirdPlaceColor;

                mRankText.color = tempColor;
            }
        }

        // The row's GameObject is named after its rank, so rank 5 gives a row named "5".
        this.gameObject.name = rank.ToString();
    }
}
