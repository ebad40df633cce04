/*
 * Shows a signed-in player's leaderboard with two tabs, global and friends, and three time spans:
 * 0 daily, 1 weekly and 2 all time. Each new selection restyles the buttons through UpdateUI and
 * then starts a query through LoadLeaderBoard. That query clears the rows, bumps mLoadId and
 * requests both the player's own score and a page of scores. Each score callback resolves profiles
 * from user IDs before it fills rows. Answers to older queries are dropped through ForThisLoad.
 * Update watches for the scroll reaching the bottom to fetch the next page, and it shows the
 * loading icon until both loaded flags are true.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;
using MyClasses;
using Zenject;

public class DialogLeaderBoards : BaseGameDialog {

	/// <summary>
	/// Each sprite array holds at least two sprites: index 1 is drawn on the selected button and
	/// index 0 on the unselected ones.
	/// </summary>
	[SerializeField] private Sprite[] mGlobalSprite;
	[SerializeField] private Sprite[] mFriendSprite;
	[SerializeField] private Sprite[] mDayActiveSprite;
	[SerializeField] private GameObject obIconLoading;

	[SerializeField] Text textTitle;

	[SerializeField] private Button btnGlobals;
	[SerializeField] private GameObject bgFakeGlobal;

	[SerializeField] private Button btnFriends;
	[SerializeField] private GameObject bgFakeFriend;

	[SerializeField] private Button btnToday;
	[SerializeField] private Button btnThisWeek;
	[SerializeField] private Button btnAllTIme;

	[SerializeField] private Button btnDone;

	[SerializeField] private Text txtTitleRank;
	[SerializeField] private Text txtTitleName;
	[SerializeField] private Text txtTitleScore;
	[SerializeField] private GameObject obList;
	[SerializeField] private GameObject prefabPlayer;
	[SerializeField] private GameObject myInfo;

	/// <summary>
	/// Compared with each profile id so the player's own row is marked.
	/// </summary>
	private string m_userID = string.Empty;
	/// <summary>
	/// isGlobal and timeSpanType hold the current selection. LoadLeaderBoard compares against them
	/// to skip repeated queries, and UpdateUI compares against them to restyle only what changed.
	/// </summary>
	private bool isGlobal = true;
	private ScrollRect scroolRect;
	private LeaderboardScoreData mCurrentScoreData;
	private LeaderboardScoreData mUserScoreData;
	private int timeSpanType;
	/// <summary>
	/// Set by ShowContents after a delay and consumed by Update to request exactly one next page.
	/// </summary>
	private bool isNeedLoadMorePlayer;
	/// <summary>
	/// Both flags must be true before the loading icon hides. Each new query sets both back to
	/// false.
	/// </summary>
	private bool isLeaderBoardLoaded;
	private bool isPlayerLeaderBoardLoaded;
	// Counts the tab and time-span queries; an answer to an older one is dropped.
	private int mLoadId;

	private int retry_count;
	private readonly int TOTAL_RETRY = 3;

	//------Local scope------
	void Start () {
		isLeaderBoardLoaded = false;
		isPlayerLeaderBoardLoaded = false;
		isNeedLoadMorePlayer = false;
		isGlobal = true;
		timeSpanType = 0;
		scroolRect = obList.transform.parent.GetComponent<ScrollRect>();
		btnFriends.onClick.AddListener(OnFriendClick);
		btnGlobals.onClick.AddListener(OnGlobalsClick);
		btnThisWeek.onClick.AddListener(OnThisWeekClick);
		btnAllTIme.onClick.AddListener(OnAllTimesClick);
		btnToday.onClick.AddListener(OnTodayClick);

		//Init first button
		btnFriends.transform.SetAsFirstSibling();
		// In UGUI a later sibling draws on top, so the selected tab and span buttons are moved
		// last to overlap their neighbours.
		btnGlobals.transform.SetAsLastSibling();
		btnThisWeek.transform.SetAsFirstSibling();
		btnAllTIme.transform.SetAsFirstSibling();
		btnToday.transform.SetAsLastSibling();
		bgFakeFriend.SetActive(false);
		bgFakeGlobal.SetActive(true);
	}

	void OnEnable()
	{
		//Init button string
		textTitle.text = string.Format(MyLocalizationManager.LoadKey("_MAIN_MENU_LEADERS"), AccountManager.Instance.GameTitle).ToUpper();
		btnFriends.GetComponentInChildren<Text>().text = string.Format(MyLocalizationManager.LoadKey("_SETTINGS_LB_FRIENDS"), AccountManager.Instance.GameTitle).ToUpper();
		btnGlobals.GetComponentInChildren<Text>().text = string.Format(MyLocalizationManager.LoadKey("_SETTINGS_LB_GLOBALS"), AccountManager.Instance.GameTitle).ToUpper();
		btnDone.GetComponentInChildren<Text>().text = string.Format(MyLocalizationManager.LoadKey("_SETTINGS_LB_TOPRANK"), AccountManager.Instance.GameTitle).ToUpper();
		txtTitleName.text = string.Format(MyLocalizationManager.LoadKey("_SETTINGS_LB_NAME"), AccountManager.Instance.GameTitle).ToUpper();
		txtTitleRank.text = string.Format(MyLocalizationManager.LoadKey("_SETTINGS_LB_RANK"), AccountManager.Instance.GameTitle).ToUpper();
		txtTitleScore.text = string.Format(MyLocalizationManager.LoadKey("_SETTINGS_LB_SCORE"), AccountManager.Instance.GameTitle).ToUpper();
		btnToday.GetComponentInChildren<Text>().text = string.Format(MyLocalizationManager.LoadKey("_SETTINGS_LB_TODAY"), AccountManager.Instance.GameTitle).ToUpper();
		btnThisWeek.GetComponentInChildren<Text>().text = string.Format(MyLocalizationManager.LoadKey("_SETTINGS_LB_WEEK"), AccountManager.Instance.GameTitle).ToUpper();
		btnAllTIme.GetComponentInChildren<Text>().text = string.Format(MyLocalizationManager.LoadKey("_SETTINGS_LB_ALLTIME"), AccountManager.Instance.GameTitle).ToUpper();
	}

	public override void OnOpen(string data)
	{
		base.OnOpen(data);

		// Without an authenticated local user the dialog closes itself at once and loads nothing.
		if(!Social.localUser.authenticated)
		{
			OnCloseClicked();
			return;
		}

		Init();
	}

	void Update () {
		// A normalized position of 0 is the bottom of the list. The flag is cleared first so the
		// same page is never requested twice. The loading flag drops so the icon shows. The next
		// page's rows are appended, because this path does not clear the list.
		if(scroolRect.verticalNormalizedPosition<=0.001f && isNeedLoadMorePlayer)
		{
            PhoenixDebug.Log("AlexK LateUpdate LoadMoreLeaderBoardData");
			isNeedLoadMorePlayer = false;
			isLeaderBoardLoaded = false;
			ServicesManager.Instance.LoadMoreLeaderBoardData(mCurrentScoreData.NextPageToken, ForThisLoad<LeaderboardScoreData>(LoadScoresCallback));
			retry_count = 0;
		}

		if(isLeaderBoardLoaded && isPlayerLeaderBoardLoaded){
			obIconLoading.SetActive(false);
		}else{
			obIconLoading.SetActive(true);
		}
	}

	//-------------------------------

	private void Init()
	{
		// isGlobal is set to false and timeSpanType to -1, which differ from the requested global
		// daily view. Both UpdateUI and LoadLeaderBoard therefore see a change and run fully, even
		// when the dialog reopens on the same selection.
		m_userID = Social.localUser.id;
		isGlobal = false;
		timeSpanType = -1;
		UpdateUI(true,0);
		LoadLeaderBoard(true,0);
	}

	void OnGlobalsClick()
	{
		// UpdateUI must run before LoadLeaderBoard. LoadLeaderBoard stores the new selection, and
		// afterwards UpdateUI would find nothing changed. Clicking the active tab only resets the
		// scroll, because LoadLeaderBoard returns early.
		UpdateUI(true,timeSpanType);
		LoadLeaderBoard(true,timeSpanType);
	}

	void OnFriendClick()
	{
		UpdateUI(false,timeSpanType);
		LoadLeaderBoard(false,timeSpanType);
	}

	void OnTodayClick()
	{
		//Update UI
		UpdateUI(isGlobal,0);

		//Show Daily Leaderboard Info
		LoadLeaderBoard(isGlobal, 0);
	}

	void OnThisWeekClick()
	{
		//Update UI
		UpdateUI(isGlobal,1);

		//Show Weekly Leaderboard Info
		LoadLeaderBoard(isGlobal, 1);
	}

	void OnAllTimesClick()
	{
		//Update UI
		UpdateUI(isGlobal,2);

		//Show All Time Leaderboard Info
		LoadLeaderBoard(isGlobal, 2);
	}

	void UpdateUI(bool a_isGlobal,int a_timeSpanType)
	{
		if(scroolRect!=null)
		{
			// Every call, even one with no change, scrolls back to the top.
			scroolRect.verticalNormalizedPosition = 1.0f;
			scroolRect.normalizedPosition = Vector2.one;
		}

		if(a_isGlobal!=isGlobal)
		{
			if(a_isGlobal)
			{
				btnFriends.transform.SetAsFirstSibling();
				btnGlobals.transform.SetAsLastSibling();
			}
			else
			{
				btnGlobals.transform.SetAsFirstSibling();
				btnFriends.transform.SetAsLastSibling();
			}


			// The selected tab gets index 1 of its sprite array: friends uses index 1 when
			// a_isGlobal is false, and global uses index 1 when it is true.
			btnFriends.gameObject.GetComponent<Image>().sprite = mFriendSprite[a_isGlobal?0:1];
			bgFakeFriend.SetActive(a_isGlobal?false:true);
			btnGlobals.gameObject.GetComponent<Image>().sprite = mGlobalSprite[a_isGlobal?1:0];
			bgFakeGlobal.SetActive(a_isGlobal?true:false);
		}

		if(a_timeSpanType!=timeSpanType)
		{
			Vector3 smallScale = new Vector3(0.9f,0.9f,1);
			// Unselected span buttons shrink to 0.9 and take this blue text. The selected one
			// returns to unit scale, white text and the last sibling position.
			Color colorNoneActive = new Color(23/255.0f,86/255.0f,255/255.0f);

			switch(a_timeSpanType)
			{
				case 0:
					btnThisWeek.transform.SetAsFirstSibling();
					btnThisWeek.transform.localScale = smallScale;
					btnThisWeek.GetComponentInChildren<Text>().transform.localScale = smallScale;
					btnThisWeek.GetComponentInChildren<Text>().color = colorNoneActive;
					btnAllTIme.transform.SetAsFirstSibling();
					btnAllTIme.transform.localScale = smallScale;
					btnAllTIme.GetComponentInChildren<Text>().transform.localScale = smallScale;
					btnAllTIme.GetComponentInChildren<Text>().color = colorNoneActive;
					btnToday.transform.SetAsLastSibling();
					btnToday.GetComponentInChildren<Text>().color = Color.white;
					btnToday.transform.localScale = Vector3.one;
					btnToday.GetComponentInChildren<Text>().transform.localScale = Vector3.one;
					break;
				case 1:
					btnToday.transform.SetAsFirstSibling();
					btnToday.transform.localScale = smallScale;
					btnToday.GetComponentInChildren<Text>().transform.localScale = smallScale;
					btnToday.GetComponentInChildren<Text>().color = colorNoneActive;
					btnAllTIme.transform.SetAsFirstSibling();
					btnAllTIme.transform.localScale = smallScale;
					btnAllTIme.GetComponentInChildren<Text>().transform.localScale = smallScale;
					btnAllTIme.GetComponentInChildren<Text>().color = colorNoneActive;
					btnThisWeek.transform.SetAsLastSibling();
					btnThisWeek.GetComponentInChildren<Text>().color = Color.white;
					btnThisWeek.transform.localScale = Vector3.one;
					btnThisWeek.GetComponentInChildren<Text>().transform.localScale = Vector3.one;
					break;
				case 2:
					btnToday.transform.SetAsFirstSibling();
					btnToday.transform.localScale = smallScale;
					btnToday.GetComponentInChildren<Text>().transform.localScale = smallScale;
					btnToday.GetComponentInChildren<Text>().color = colorNoneActive;
					btnThisWeek.transform.SetAsFirstSibling();
					btnThisWeek.transform.localScale = smallScale;
					btnThisWeek.GetComponentInChildren<Text>().transform.localScale = smallScale;
					btnThisWeek.GetComponentInChildren<Text>().color = colorNoneActive;
					btnAllTIme.transform.SetAsLastSibling();
					btnAllTIme.GetComponentInChildren<Text>().color = Color.white;
					btnAllTIme.transform.localScale = Vector3.one;
					btnAllTIme.GetComponentInChildren<Text>().transform.localScale = Vector3.one;
					break;
			}
			// When the value is outside 0 to 2, as with -1, no switch case runs and all three
			// buttons get the index 0 sprite.
			btnToday.gameObject.GetComponent<Image>().sprite = mDayActiveSprite[a_timeSpanType==0?1:0];
			btnThisWeek.gameObject.GetComponent<Image>().sprite = mDayActiveSprite[a_timeSpanType==1?1:0];
			btnAllTIme.gameObject.GetComponent<Image>().sprite = mDayActiveSprite[a_timeSpanType==2?1:0];
		}
	}

	void LoadLeaderBoard(bool a_isGlobal,int a_timeSpan)
	{
		// A repeat of the current tab and span returns without clearing or requesting anything.
		if(isGlobal == a_isGlobal && timeSpanType == a_timeSpan)
			return;

		isLeaderBoardLoaded = false;
		isPlayerLeaderBoardLoaded = false;
		isGlobal = a_isGlobal;
		timeSpanType = a_timeSpan;
		isNeedLoadMorePlayer = false;
		// Bumping the id makes every callback wrapped for the previous query a no-op.
		mLoadId++;
		ClearLeaderboardContents();
		myInfo.SetActive(false);

		//Load LeaderBoard
		LeaderboardTimeSpan set_time_type = LeaderboardTimeSpan.AllTime;
		// Span 0 maps to Daily, span 1 to Weekly, and any other value stays AllTime. Both requests
		// below are issued without waiting for each other, and each one sets its own loaded flag
		// when it finishes.
		switch(timeSpanType)
		{
			case 0:
				set_time_type = LeaderboardTimeSpan.Daily;
				break;
			case 1:
				set_time_type = LeaderboardTimeSpan.Weekly;
				break;
		}

		//Check userInfo leaderboard
		ServicesManager.Instance.LoadUserLeaderBoardData(isGlobal, set_time_type, ForThisLoad<LeaderboardScoreData>(OnLoadPlayerScoreDataCallback));

		//Get LeaderBoardData
		ServicesManager.Instance.LoadLeaderBoardData(isGlobal, set_time_type, ForThisLoad<LeaderboardScoreData>(LoadScoresCallback));

		retry_count = 0;
	}

	// Wraps a callback so that it runs only while no newer query has been started since.
	Action<T> ForThisLoad<T>(Action<T> callback)
	{
		// The id is captured when the callback is wrapped. For example, a request wrapped at id 3
		// whose answer arrives after a tab switch has raised mLoadId to 4 finds 3 != 4 and is
		// ignored.
		int loadId = mLoadId;
		return result => { if(loadId==mLoadId) callback(result); };
	}

	void OnLoadPlayerScoreDataCallback(LeaderboardScoreData a_ScoreData)
	{
        PhoenixDebug.Log("LoadScoresCallback-> length:" + (a_ScoreData != null ? a_ScoreData.Scores.Length.ToString() : "null"));
		mUserScoreData = a_ScoreData;

		// Only the player's own userID from PlayerScore is looked up. A null or empty result shows
		// rank 0 with score "-----", and SetUserInfo fills in the local user's name.
		if(mUserScoreData!=null && mUserScoreData.Scores.Length>0)
		{
			string[] ids = new string[1];
			ids[0] = mUserScoreData.PlayerScore.userID;
			ServicesManager.Instance.LoadUsersFromIDs(ids, ForThisLoad<IUserProfile[]>(ShowUserContents));
		}else{
			SetUserInfo (0,string.Empty,"-----");
			isPlayerLeaderBoardLoaded = true;
		}
	}

	void ShowUserContents(IUserProfile[] profiles)
	{
		Debug.Log("AlexK ShowUserContents");
		// Exactly one profile must come back. The loop body runs at most once and reads
		// PlayerScore rather than the loop variable, so it acts only as a check that Scores is not
		// empty.
		if(profiles.Length>0 && profiles.Length==1)
		{
			foreach(var score in mUserScoreData.Scores)
			{
					int score_rank = mUserScoreData.PlayerScore.rank;
					string score_name = profiles[0].userName;
					string score_number = mUserScoreData.PlayerScore.value.ToString();
					SetUserInfo(score_rank,score_name,score_number);
					break;
			}
		}else{
			PhoenixDebug.Log("NO PROFILE FOUND!!!");
			SetUserInfo(0,string.Empty,"-----");
		}
		isPlayerLeaderBoardLoaded = true;
	}

	void LoadScoresCallback(LeaderboardScoreData a_ScoreData)
	{
        PhoenixDebug.Log("LoadScoresCallback-> length:" + (a_ScoreData != null ? a_ScoreData.Scores.Length.ToString() : "null"));
		mCurrentScoreData = a_ScoreData;

		if(mCurrentScoreData!=null && mCurrentScoreData.Scores.Length>0)
		{
			// All user IDs on the page are resolved in one request. The resulting profiles are
			// then matched back to their scores by id.
			string[] ids = new string[mCurrentScoreData.Scores.Length];
			for(int i=0;i<mCurrentScoreData.Scores.Length;i++)
			{
				ids[i] = mCurrentScoreData.Scores[i].userID;
			}
			ServicesManager.Instance.LoadUsersFromIDs(ids, ForThisLoad<IUserProfile[]>(ShowContents));
		}else{
			// A null or empty page marks loading done without enabling paging.
			isLeaderBoardLoaded = true;
		}
	}

	void ShowContents(IUserProfile[] profiles)
	{
		if(profiles==null || profiles.Length<=0)
		{
			PhoenixDebug.Log("NO PROFILE FOUND!!!");
		}else{
			foreach(var profile in profiles)
			{
				// Rows are added in profile order, and each takes its rank from the matching
				// score. A profile without a matching score is skipped.
				var score = FindUserScore(profile.id);
				if(score!=null)
				{
					AddPlayerToLeaderBoard(score.rank,profile.userName,score.value.ToString(),m_userID==profile.id?true:false);
				}
			}

			// A page with at least mNumRow profiles may have more after it. Paging is re-enabled
			// after 1.5 s so the scroll can settle, unless another query has started by then.
			if(profiles.Length>=ServicesManager.Instance.mNumRow)
			{
				int loadId = mLoadId;
				CallActionDelay(()=>{
					if(loadId==mLoadId) isNeedLoadMorePlayer = true;
				},1.5f);
			}
		}
		// Loading is marked done even when no profile was found, so the icon can still hide.
		isLeaderBoardLoaded = true;
	}

	IScore FindUserScore(string Id)
	{
		// Linear search that returns the first score with this id, or null when none matches.
		foreach(var score in mCurrentScoreData.Scores){
			if(score.userID==Id)
			{
				return score;
			}
		}
		return null;
	}

	void SetUserInfo(int a_rank,string a_name,string a_score)
	{
		// An empty name is replaced by the local user's name. The final true marks the row as the
		// player's own.
		myInfo.GetComponent<PlayerLeaderboards>().SetInfo(a_rank,a_name==string.Empty?Social.localUser.userName:a_name,a_score,true);
		myInfo.SetActive(true);
	}

	void AddPlayerToLeaderBoard(int a_rank,string a_name,string a_score,bool ismine = false)
	{
		// The row's scale and local position are reset after parenting so it starts at unit scale
		// at the list's origin.
		GameObject newPlayer = Instantiate(prefabPlayer,obList.transform);
		newPlayer.transform.localScale = Vector3.one;
		newPlayer.transform.localPosition = Vector3.zero;
		newPlayer.GetComponent<PlayerLeaderboards>().SetInfo(a_rank,a_name,a_score,ismine);
	}

	void ClearLeaderboardContents()
	{
		// GetComponentInChildren<Transform> returns obList's own Transform, and enumerating a
		// Transform yields its direct children, so each existing row is destroyed. Destroy takes
		// effect at the end of the frame.
		foreach(var childTrans in obList.GetComponentInChildren<Transform>()){
			Destroy(((Transform)childTrans).gameObject);
		}
	}

	public void OnGoToTopRankClick()
	{
        // The coroutine is started by name, so the string must match the method name exactly.
        StartCoroutine ("GoToTop");
    }

	IEnumerator GoToTop()
	{
        yield return new WaitForSeconds (0.01f);
		// The step doubles every 0.05 s: 0.01, 0.02, 0.04 and so on. Starting from the bottom (0),
		// seven steps add 1.27, and the last two lines then clamp the position to exactly the top.
		float movedelta = 0.01f;
		while (scroolRect.verticalNormalizedPosition < 1.0f) 
		{
			scroolRect.verticalNormalizedPosition += movedelta;
			movedelta = movedelta * 2;
			yield return new WaitForSeconds (0.05f);
		}
		scroolRect.verticalNormalizedPosition = 1.0f;
		scroolRect.normalizedPosition = Vector2.one;
	}
}
