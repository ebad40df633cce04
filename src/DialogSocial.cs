/*
 * Leaderboard dialog with a global tab and a friends tab. It fills in only if the local user is
 * already signed in when it opens. A tab request fetches scores, then the profiles of the users
 * with those scores, and builds one row per profile that has a matching score. Both callbacks drop
 * answers from a request that is no longer the newest. Row text and highlighting are handed to
 * LeaderboardUserController.
 */
using Facebook.Unity;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using MyClasses;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class DialogSocial : BaseGameDialog
{

	public delegate void OnInviteBtnClicked(GameObject sender);

	public OnInviteBtnClicked onInviteBtnClicked;

	[Header("Dialog components")]
    public TapButtonController mGlobalTap;
    public TapButtonController mFriendTap;
    public Transform mLeaderBoardContentTf;

    public GameObject LeaderboardTemplate;

    private ServicesManager servicesManager;

    private LeaderboardScoreData mCurrentScoreData;
    // Counts the tab requests; an answer to an older one is dropped.
    private int mLoadId;

	public override void OnOpen (string data)
	{
		base.OnOpen (data);

        servicesManager = ServicesManager.Instance;
        
        if (Social.localUser.authenticated)
        {
            OpenAndInit();
        }
	}

	void OpenAndInit(){
        // The global tab starts active. Each tab runs its callback only when it goes from inactive
        // to active.
        mGlobalTap.Init(true, ShowGlobalLeaderboard);
        mFriendTap.Init(false, ShowFriendLeaderboard);

        LoadLeaderBoard(true);
	}

	void ShowGlobalLeaderboard(){
		LoadLeaderBoard (true);
        // The tab just clicked has already switched itself on, so only the other tab needs
        // switching off.
        mFriendTap.DeActiveTap();
    }

	void ShowFriendLeaderboard(){
		LoadLeaderBoard (false);
        mGlobalTap.DeActiveTap();
    }

    public void LoadLeaderBoard(bool isGlobal)
    {
        // Old rows are destroyed before the request and the earlier request's answer is dropped, so
        // switching tabs never stacks two lists.
        ClearLeaderboardContents();
        int loadId = ++mLoadId;
        servicesManager.LoadLeaderBoardData(isGlobal, LeaderboardTimeSpan.AllTime, scoreDatas => { if (loadId == mLoadId) LoadScoresCallback(scoreDatas); });
        
    }

    private void ClearLeaderboardContents()
    {
        foreach (Transform t in mLeaderBoardContentTf)
        {
            Destroy(t.gameObject);
        }
    }

    private void LoadScoresCallback(LeaderboardScoreData scoreDatas)
    {
        PhoenixDebug.Log("LoadScoresCallback-> length:" + (scoreDatas != null ? scoreDatas.Scores.Length.ToString() : "null"));
        mCurrentScoreData = scoreDatas;
        // Null or empty score data leaves the list empty, because the old rows were cleared when
        // the request was made.
        if(mCurrentScoreData != null && mCurrentScoreData.Scores.Length > 0)
        {
            string[] arrIds = new string[mCurrentScoreData.Scores.Length];
            for(int i = 0; i < mCurrentScoreData.Scores.Length; i++)
            {
                arrIds[i] = mCurrentScoreData.Scores[i].userID;
            }

            // The request's id is captured again so that a profile answer arriving after a tab
            // switch is dropped.
            int loadId = mLoadId;
            servicesManager.LoadUsersFromIDs(arrIds, profiles => { if (loadId == mLoadId) ShowContents(profiles); });
        }
    }

    private void ShowContents(IUserProfile[] profiles)
    {
        // Profiles are matched to scores by user id. A profile with no score gets no row, and rows
        // follow the order of the profile array.
        if (profiles.Length > 0)
        {
            foreach (IUserProfile profile in profiles)
            {
                IScore score = FindUserScore(profile.id);
                if (score != null)
                {
                    GameObject playerBoardView = Instantiate(LeaderboardTemplate);
                    playerBoardView.transform.SetParent(mLeaderBoardContentTf);
                    playerBoardView.transform.localScale = Vector3.one;
                    playerBoardView.SetActive(true);

                    LeaderboardUserController userController = playerBoardView.GetComponent<LeaderboardUserController>();
                    if (userController)
                    {
                        // The last argument marks the row of the local Play Games user for
                        // highlighting.
                        userController.Init(score.rank, profile.userName, score.value, GooglePlayGames.PlayGamesPlatform.Instance.localUser.id == profile.id);
                    }
                }
            }
        }
        else
        {
            PhoenixDebug.Log("NO PROFILE FOUND!!!");
        }
    }

    /// <summary>
    /// Linear search over the current score data; returns null when no score has that user id.
    /// </summary>
    private IScore FindUserScore(string Id)
    {
        foreach(IScore score in mCurrentScoreData.Scores)
        {
            if (score.userID == Id)
            {
                return score;
            }
        }
        return null;
    }

	public void OnInviteClicked(){
		if (onInviteBtnClicked != null)
		{
			onInviteBtnClicked(gameObject);
		}
	}
    
}
