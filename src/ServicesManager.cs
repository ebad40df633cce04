/*
 * Wraps Google Play Games sign-in, leaderboard reads and writes, and a follow-on login to the
 * game's own server. Awake publishes the static Instance, and Start activates Play Games, restores
 * hasSignedInBefore from PlayerPrefs and looks up any dependency injection did not supply.
 * PlatformSignin signs out when a sign-in was recorded; otherwise it authenticates behind a
 * loading dialog. Success leads to SignInGenesisServer, which syncs the score and passes a server
 * auth code to AccountManager.LoginGooglePlay. GameManager.mLoadingDialog is one shared loading
 * dialog that every step closes before opening another, and failures replace it with a
 * confirmation dialog.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using MyClasses;
using System;
using System.Collections;
using System.Collections.Generic;
using Zenject;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class ServicesManager : MonoBehaviour
{
    //Inject
    [Inject]
    protected GameManager _gameManager;

    [Inject]
    protected AccountManager _accManager;

    protected CaldeZa.PhoenixSDK _phoenixSDK;

    /// <summary>
    /// Assigned in Awake; Instance is null until then, and a later Awake replaces it.
    /// </summary>
    private static ServicesManager mInstance = null;
    public bool isSigningServer;
    public bool hasSignedInBefore = false; // use to check current status of player
    public bool SingleSignOn = false; // silient sign on using during initialising game only once

    public LeaderboardStart mLeaderboardStart = LeaderboardStart.PlayerCentered;
    public LeaderboardCollection mLeaderboardCollections = LeaderboardCollection.Public;
    /// <summary>
    /// Page size for LoadLeaderBoardData and LoadMoreLeaderBoardData.
    /// </summary>
    public int mNumRow = 20;

    public const string hiScorePrefs = "hiScoreGG";

    private int mCurPage = 0;

    /// <summary>
    /// Local copy of the player's best reported score, 0 when absent; SignOut deletes it.
    /// </summary>
    public static int MyHighScore {
        get { return PlayerPrefs.GetInt(hiScorePrefs, 0); }
        set { PlayerPrefs.SetInt(hiScorePrefs, value); }
    }

    public static ServicesManager Instance {
        get { return mInstance; }
    }

    /// <summary>
    /// Setting the instance in Awake lets other components use Instance from their own Start.
    /// </summary>
    void Awake() {
        mInstance = this;
    }

    void Start() {
        // Play Games must be initialized and activated before any Social or PlayGamesPlatform call
        // below.
        InitPlatformServices();

        // "hasSignedInOnce" is the same key SetSignInStatus writes.
        int signedOnce = PlayerPrefs.GetInt("hasSignedInOnce", 0);
        hasSignedInBefore = signedOnce == 1;
        SingleSignOn = hasSignedInBefore;
        if (_gameManager == null) {
            _gameManager = GameObject.FindObjectOfType<GameManager>();
        }
        if (_accManager == null) {
            _accManager = GameObject.FindObjectOfType<AccountManager>();
        }
        if (_phoenixSDK == null) {
            _phoenixSDK = GameObject.FindObjectOfType<CaldeZa.PhoenixSDK>();
        }
    }

    public System.Action<bool> updateButtonStatusAction;

    /// <summary>
    /// Seconds CheckForAuthenticateResult waits before treating sign-in as failed.
    /// </summary>
    public const int SIGN_IN_TIMEOUT = 8;

    #region SigntInAPI
    public void SignIn(System.Action<bool> SignIncallback, bool silence = false) {
        PhoenixDebug.Log("SignIn calling platform Authenticate function", string.Empty);
        PlayGamesPlatform.Instance.Authenticate(SignIncallback, silence);
    }

    /// <summary>
    /// After SIGN_IN_TIMEOUT seconds, if the local user is still not authenticated, it closes the
    /// loading dialog and shows the sign-in error.
    /// </summary>
    IEnumerator CheckForAuthenticateResult() {
        PhoenixDebug.LogError("CheckForAuthenticateResult WaitForSeconds begin.", string.Empty);
        yield return new WaitForSeconds(SIGN_IN_TIMEOUT);
        if (!Social.localUser.authenticated) {
            if (GameManager.mLoadingDialog != null) {
                GameManager.mLoadingDialog.FinishedLoading(string.Empty);
                GameManager.mLoadingDialog = null;
            }

            PhoenixDebug.LogError("iOS Game Center sign in FAILED.", string.Empty);
            string title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_SIGN_IN_ERROR");
            string content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_SIGN_IN_REQUIRED_IOS");
            _gameManager.CreateConfirmationDialog(string.Empty, title, content, null);
        }
    }

    #endregion

    /// <summary>
    /// Clears the recorded status and the cached high score so a later account starts from 0, then
    /// signs out of the account layer.
    /// </summary>
    public void SignOut() {
        PlayGamesPlatform.Instance.SignOut();
        SetSignInStatus(false);
        PlayerPrefs.DeleteKey(hiScorePrefs);
        AccountManager.Instance.SignOutGenesis();
        AccountManager.Instance.OnLogOut();

    }

    #region SigninCallBacks
    public void SelfSignInCallBack(bool success) {
        PhoenixDebug.Log("Silence Sign In : " + success, string.Empty);
        // As in PlatformSigninCallback, a failure still counts when the player is authenticated.
        if (success || Social.localUser.authenticated) {
            SignInGenesisServer();
        }
    }

    #endregion

    public bool IsUserSignIn() {
        return Social.localUser.authenticated;
    }

    public string GetLeaderboardID() {
		return "LEADERBOARD_ID_PLACEHOLDER";
    }

    /// <summary>
    /// Fetches one player-centered, all-time public row and hands it to UpdateMyScore.
    /// </summary>
    public void GetMyScore() {
        LoadScores(GetLeaderboardID(), LeaderboardStart.PlayerCentered, 1, LeaderboardCollection.Public, GooglePlayGames.BasicApi.LeaderboardTimeSpan.AllTime, UpdateMyScore);
    }

    #region General API

    /// <summary>
    /// Saves PlayerPrefs at once so the status survives a restart.
    /// </summary>
    public void SetSignInStatus(bool signed) {
        hasSignedInBefore = signed;
        PlayerPrefs.SetInt("hasSignedInOnce", hasSignedInBefore ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The local cache is updated before reporting, whatever the report's outcome.
    /// </summary>
    public void ReportScore(int score, System.Action<bool> Callback) {
        MyHighScore = score;
        Social.ReportScore(score, GetLeaderboardID(), Callback);
    }

    public void ShowLeaderboardUI() {
        if (Social.localUser.authenticated) {
            Social.ShowLeaderboardUI();
        }
    }

    private void UpdateMyScore(LeaderboardScoreData scoreDatas) {
        // The leaderboard value is a long and is cut to int here. A player with no score has no
        // PlayerScore, which counts as 0.
        int myScoreFromServer = scoreDatas.PlayerScore != null ? (int)scoreDatas.PlayerScore.value : 0;
        // Pushes the server score only when it beats the local cache: server 500 and local 300
        // report 500 and set the cache to 500, while local 600 reports nothing.
        if (myScoreFromServer > MyHighScore) {
            ReportScore(myScoreFromServer, null);
        }
    }

    #endregion

    #region CustomLeaderborad API

    /// <summary>
    /// Top-score page of mNumRow rows; isGlobal picks the Public collection, otherwise Social.
    /// </summary>
    public void LoadLeaderBoardData(bool isGlobal, LeaderboardTimeSpan timeSpanType, System.Action<LeaderboardScoreData> callback) {
        LoadScores(GetLeaderboardID(), LeaderboardStart.TopScores, mNumRow, isGlobal ? LeaderboardCollection.Public : LeaderboardCollection.Social, timeSpanType, callback);
    }

    /// <summary>
    /// A single row centred on the player, for showing the player's own rank.
    /// </summary>
    public void LoadUserLeaderBoardData(bool isGlobal, LeaderboardTimeSpan timeSpanType, System.Action<LeaderboardScoreData> callback) {
        LoadScores(GetLeaderboardID(), LeaderboardStart.PlayerCentered, 1, isGlobal ? LeaderboardCollection.Public : LeaderboardCollection.Social, timeSpanType, callback);
    }

    void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection, LeaderboardTimeSpan timeSpan, System.Action<LeaderboardScoreData> callback) {
        PlayGamesPlatform.Instance.LoadScores(leaderboardId, start, rowCount, collection, timeSpan, callback);
    }

    // Get more Scores
    public void LoadMoreLeaderBoardData(ScorePageToken token, System.Action<LeaderboardScoreData> callback) {
        // The token comes from an earlier LeaderboardScoreData; each extra page is also mNumRow
        // rows.
        PlayGamesPlatform.Instance.LoadMoreScores(token, mNumRow, callback);
    }

    //Get userName & Image Url
    public void LoadUsersFromIDs(string[] ids, Action<IUserProfile[]> callback) {
        Social.LoadUsers(ids, callback);
    }

    #endregion

    /// <summary>
    /// The callback may be null (SigninToContinue passes null) and is stored for
    /// PlatformSigninAndroid, which checks it before calling.
    /// </summary>
    public void PlatformSignin(System.Action<bool> UpdateButtonStatus) {
        if (_gameManager.PlayGameScene) {
            _gameManager.PlayGameScene.skipShowingAdOnResume = true;
        }
        updateButtonStatusAction = UpdateButtonStatus;
        PlatformSigninAndroid();
    }

    #region Genesis API

    /// <summary>
    /// Syncs the cloud score first, then shows a non-cancellable loading dialog and requests a
    /// server auth code; on success this dialog is left open here, and only the failure path closes
    /// it.
    /// </summary>
    void SignInGenesisServer(string msg = "") {
        //restore saved highscore from android cloud
        GetMyScore();
        PhoenixDebug.Log("SignInGenesisServer", string.Empty);
        if (GameManager.mLoadingDialog != null) {
            GameManager.mLoadingDialog.FinishedLoading(string.Empty);
            GameManager.mLoadingDialog = null;
        }
        GameManager.mLoadingDialog = _gameManager.CreateLoadingDialog(string.Empty, MyLocalizationManager.LoadKey("_DIALOG_TITLE_SIGN_IN_GAME_SERVER"), null);
        GameManager.mLoadingDialog.SetActiveButton(false);
        PlayGamesPlatform.Instance.GetServerAuthCode(PlayServerAuthenicateCallBack);
    }

    #endregion

    #region AndroidLogin

    void PlatformSigninCallback(bool success) {
        PhoenixDebug.Log("PlatformSigninCallback: " + success, string.Empty);

        // A reported failure still counts when the user is authenticated; a real failure runs a
        // connectivity check to choose the error message.
        if (success || Social.localUser.authenticated) {
            if (GameManager.mLoadingDialog != null) {
                GameManager.mLoadingDialog.FinishedLoading(string.Empty);
                GameManager.mLoadingDialog = null;
            }
            SignInGenesisServer();
        } else {
            StartCoroutine(checkInternetConnection(SignInCheckConnection));
        }
    }

    void PlatformSigninAndroid() {
        // With a recorded sign-in the button acts as sign-out and reports false to the button.
        if (hasSignedInBefore) {
            SignOut();
            if (updateButtonStatusAction != null) {
                updateButtonStatusAction(false); //Update sign in button status
            }
        } else {
			if (!PlayGamesPlatform.Instance.localUser.authenticated) {
                if (GameManager.mLoadingDialog != null) {
                    GameManager.mLoadingDialog.FinishedLoading(string.Empty);
                    GameManager.mLoadingDialog = null;
                }
                GameManager.mLoadingDialog = _gameManager.CreateLoadingDialog(string.Empty, MyLocalizationManager.LoadKey("_DIALOG_SIGNING_IN"), null);
                GameManager.mLoadingDialog.SetActiveButton(false);
                SignIn(PlatformSigninCallback);
            } else {
                SignInGenesisServer();
            }
        }
    }

    void PlayServerAuthenicateCallBack(GooglePlayGames.BasicApi.CommonStatusCodes code, string authCode) {
        // Any status not greater than Success counts as success and passes the auth code on;
        // anything else shows the server sign-in error.
        if (code <= GooglePlayGames.BasicApi.CommonStatusCodes.Success) {
            PhoenixDebug.Log("PlayServerAuthenicateCallBack SUCCESS", string.Empty);
			_accManager.LoginGooglePlay(authCode);
		} else {
            if (GameManager.mLoadingDialog != null) {
                GameManager.mLoadingDialog.FinishedLoading(string.Empty);
                GameManager.mLoadingDialog = null;
            }

            PhoenixDebug.LogError("PlayServerAuthenicateCallBack FAILED, CODE: " + code, string.Empty);
            string title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_SIGN_IN_ERROR");
            string content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_SIGN_IN_ERROR_GAME_SERVER");
            _gameManager.CreateConfirmationDialog(string.Empty, title, content, null);
        }
    }

    #endregion

    #region API PhoenixServices
    /// <summary>
    /// Requests three OAuth scopes, enables Play Games debug logging, then initializes and
    /// activates the platform so that Social calls go to Play Games.
    /// </summary>
    public void InitPlatformServices() {
        PhoenixDebug.Log("[" + typeof(AccountManager).Name + "] InitPlatformServices()", string.Empty);

        // Select the Google Play Games platform as our social platform implementation
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
            .AddOauthScope("https://www.googleapis.com/auth/plus.me")
            .AddOauthScope("https://www.googleapis.com/auth/userinfo.email")
            .AddOauthScope("https://www.googleapis.com/auth/userinfo.profile")
            .Build();

        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.InitializeInstance(config);
        // update configuration and sign-in
        PlayGamesPlatform.Activate();
    }

    /// <summary>
    /// "Sign in" starts PlatformSignin with no button callback; "Cancel" clears the pending
    /// buy-after-login flag.
    /// </summary>
    public void ShowRequiredSignIn() {
        string title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_SIGN_IN_REQUIRED");
        string content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_SIGN_IN_REQUIRED_ANDROID");
        string btnClose = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_CANCEL");
        string btnSignIn = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_SIGN_IN");
        _gameManager.CreateYesNoDialog(string.Empty, title, content, btnSignIn, btnClose, SigninToContinue, CancelBuyAfterLogin, true, true);
    }

    void SigninToContinue(string data) {
        PlatformSignin(null);
    }

    void CancelBuyAfterLogin(string data) {
        AccountManager.Instance.buyAfterLogin = false;
    }

    #endregion

    /// <summary>
    /// Relies on _phoenixSDK, which Start finds when it is not injected.
    /// </summary>
    public bool isAccessTokenValid() {
        return _phoenixSDK.isAccessTokenValid();
    }

    /// <summary>
    /// Polls a ping each frame for up to 2 seconds; a ping that is still running or reports a
    /// negative time yields false. For example, a ping done at 0.5 s with time 40 yields true.
    /// </summary>
    public IEnumerator checkInternetConnection(Action<bool> action) {
        float timeoutDuration = 2.0f;
        Ping ping1 = new Ping("google.com");
        float timeout = Time.time + timeoutDuration;
        while (!ping1.isDone && timeout > Time.time) {
            yield return null;
        }
        if (!ping1.isDone || ping1.time < 0) {
            action(false);
        } else {
            action(true);
        }
    }

    void SignInCheckConnection(bool isConnected) {
        string title;
        string content;
        if (GameManager.mLoadingDialog != null) {
            GameManager.mLoadingDialog.FinishedLoading(string.Empty);
            GameManager.mLoadingDialog = null;
        }

        // Without a connection the no-internet message is shown; with one, the sign-in failed for
        // another reason, so the pending buy-after-login is cancelled and the Android sign-in
        // error is shown.
        if (!isConnected) {
            title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_NO_INTERNET");
            content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_NO_INTERNET");
        } else {
            _accManager.buyAfterLogin = false;
            title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_SIGN_IN_ERROR");
            content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_SIGN_IN_ERROR_ANDROID");
        }
        _gameManager.CreateConfirmationDialog(string.Empty, title, content, null);
    }

	/// <summary>
	/// Returns the created dialog so the caller can keep it; action is passed straight to the
	/// dialog.
	/// </summary>
	public DialogConfirmation showConnectionError (Action<string> action = null)
	{
		string title =  MyLocalizationManager.LoadKey("_DIALOG_TITLE_NO_INTERNET");
		string content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_NO_INTERNET");
		return _gameManager.CreateConfirmationDialog(string.Empty, title, content, action);
	}
   
}
