/*
 * Counts down before the player may rewind, draws the remaining time as a shrinking filled disc,
 * and routes each rewind request to the right confirmation. Update runs the countdown only while
 * the game isn't paused, rebuilds the disc mesh every frame and enables the button once the time
 * reaches zero. OnRewindButtonClicked interrupts the game and then offers a direct rewind (no-ads
 * or under-age players), a no-internet retry, an interstitial ad, or an ad-removal purchase on
 * certain rewind counts. Accepted paths reach Rewind, which resets the timer and persists the
 * count, while refusals and failed purchases reach OnRewindNo, which resumes play.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class DialogRewind : BaseGameDialog {
    /// <summary>
    /// Full countdown length in seconds and the divisor for the disc angle; the inspector value is
    /// replaced in OnEnable by twice GameConfigs.rewindDuration.
    /// </summary>
    public float m_TimeCooldownMax = 10;
    /// <summary>
    /// Seconds left before a rewind is allowed; it is lowered in Update, reset in OnEnable, Start
    /// and Rewind, and may go below zero because nothing clamps it.
    /// </summary>
    float m_TimeCooldown = 10;

    public Text m_TextCooldown;

    public Button rewindButton;

    public GameObject m_CooldownObject;
    /// <summary>
    /// Becomes true once the countdown reaches zero and false again only in Rewind; it gates both
    /// the button and OnRewindButtonClicked.
    /// </summary>
    bool m_CanRewind = false;

    protected AdsManager m_adManager;
    protected PhoenixManager m_phoenixManager;

    MeshFilter m_MeshFilter;
    Quaternion quaternion;
    /// <summary>
    /// Each triangle of the disc spans this many degrees; quaternion is the matching rotation about
    /// the Z axis.
    /// </summary>
    float angleStep = 1;

    /// <summary>
    /// Working buffers for MakeCircle; they always start from three seed vertices (centre, top
    /// point, top point rotated one step) and are reset after every build.
    /// </summary>
    List<Vector3> vertexList = new List<Vector3>();
    List<int> triangleList = new List<int>();

    Mesh mesh;
    float m_CircleRadius = 38;

    public AudioSource rewindAudio;

    DialogConfirmation confirmDialog;
    Dialog2Buttons rewindAdsIAPDialog;
    DialogRemoveAds dialogRemoveAds;
    /// <summary>
    /// Number of completed rewinds, stored in PlayerPrefs under "key_rewindCount"; the values 4 and
    /// 14 trigger the ad-removal offer.
    /// </summary>
    int rewindCount = 0;

    [Inject]
    IAPManager iapManager;

    [Inject]
    protected AnalyticsManager _analyticsManager;

    [Inject]
    protected AccountManager _accManager;

    DialogConfirmation dialogNoAdsPurchaseSuccess;
    DialogConfirmation dialogRemoveAdConfirmed;

    #region Mono methods
    void OnEnable() {
        // The countdown restarts every time the dialog is enabled, e.g. a rewindDuration of 30
        // gives 60 seconds, shown as "01:00s".
        m_TimeCooldownMax = GameConfigs.rewindDuration * 2;
        m_TimeCooldown = GameConfigs.rewindDuration * 2;
    }

    // Use this for initialization
    void Start() {

        mesh = new Mesh();
        m_MeshFilter = m_CooldownObject.GetComponent<MeshFilter>();

        quaternion = Quaternion.Euler(0, 0, angleStep);

        // MakeCircle builds from the last two entries of vertexList, so these three seed vertices
        // must exist before the first Update.
        vertexList.Add(new Vector3(0, 0, 0));
        vertexList.Add(new Vector3(0, m_CircleRadius, 0));
        vertexList.Add(quaternion * vertexList[1]);

        m_TimeCooldown = m_TimeCooldownMax;
        m_TextCooldown.gameObject.SetActive(false);

        // Reads the count persisted by Rewind, so the offer schedule carries over between
        // sessions.
        rewindCount = PlayerPrefs.GetInt("key_rewindCount", 0);
    }

    /// <summary>
    /// Must be called before the first Update, which uses m_phoenixManager without a null check;
    /// OnRewindYes, OnRewindNo and Rewind also rely on both managers.
    /// </summary>
    public void Setup(AdsManager am, PhoenixManager pm) {
        m_adManager = am;
        m_phoenixManager = pm;
    }

    // Update is called once per frame
    void Update() {
        // While the game is paused the countdown freezes but the display is still redrawn.
        if (!m_phoenixManager.IsPauseGame()) {
            m_TimeCooldown -= Time.deltaTime;
        }

        // The cast binds before the division, so both values come from the whole seconds truncated
        // toward zero, e.g. 75.4 gives 75, so min 1 and second 15 and the text "01:15s".
        int min = (int)m_TimeCooldown / 60;
        int second = (int)m_TimeCooldown % 60;

        string minInString = min.ToString();
        string secondInString = second.ToString();

        if (min < 10) {
            minInString = "0" + minInString;
        }

        if (second < 10) {
            secondInString = "0" + secondInString;
        }

        // 100 × 3.6 is 360, so this is the remaining fraction in degrees, e.g. 30 of 60 seconds
        // gives 180; under about 0.83 % left (0.5 s of 60) the angle drops below 3 and MakeCircle
        // hides the disc.
        float angle = m_TimeCooldown / m_TimeCooldownMax * 100f * 3.6f;
        MakeCircle((int)angle);

        m_TextCooldown.text = minInString + ":" + secondInString + "s";

        // At or below zero the time text is replaced, so a negative countdown is never shown as
        // digits.
        if (m_TimeCooldown <= 0) {
            m_CanRewind = true;
            m_TextCooldown.text = "time\nrewind";
        }

        // The button state is rewritten every frame from the flag.
        if (m_CanRewind) {
            rewindButton.interactable = true;
        } else {
            rewindButton.interactable = false;
        }
    }
    #endregion

    /// <summary>
    /// The argument is ignored; the signature matches dialog callbacks so the no-internet dialog
    /// can call this method again as its retry.
    /// </summary>
    public void OnRewindButtonClicked(string data = null) {
        if (m_CanRewind) {
            // The game is interrupted before any dialog opens, and each branch below leads to a
            // callback that resumes it.
            gameManager.PlayGameScene.InterruptGame();

            // No-ads or under-age players get a plain confirmation that calls Rewind directly,
            // with no ad and no connectivity check; closing it calls OnRewindNo.
            if (AccountManager.Instance.IsNoAdsVersion || AccountManager.Instance.IsUnderAge) {
                string confirmTitle = MyClasses.MyLocalizationManager.LoadKey("_REWIND_HEADER").ToUpper();
                string confirmContent = string.Format(MyClasses.MyLocalizationManager.LoadKey("_REWIND_CONTENT_PREMIUM"), GameConfigs.rewindDuration);

                confirmDialog = gameManager.CreateConfirmationDialogWithCloseButton(string.Empty, confirmTitle, confirmContent, Rewind, OnRewindNo);
            } else {
                if (!NetworkManager.Instance.IsConnect) {
                    // The retry callback re-enters this method, which interrupts the game again
                    // and repeats the checks.
                    gameManager.CreateNoInternetDialog(string.Empty, OnRewindButtonClicked, OnRewindNo, this);
                } else {
                    // With 4 or 14 rewinds already done (the 5th and 15th request), non-premium
                    // players get a two-button offer: buy ad removal (RemoveAdsThisGame) or watch
                    // an ad (OnRewindYes); otherwise the default ad confirmation below is used.
                    if (rewindCount == 4 || rewindCount == 14) {
                        if (!AccountManager.Instance.IsPremiumUser && !AccountManager.Instance.IsNoAdsVersion && !AccountManager.Instance.IsUnderAge) {
                            // These flags are cleared again in OnRewindNo and Rewind.
                            gameManager.PlayGameScene.isInterruptedByRewindRewardVideo = true;
                            gameManager.PlayGameScene.skipShowingAdOnResume = true;

                            string title = MyClasses.MyLocalizationManager.LoadKey("_REWIND_IAP_HEADER").ToUpper();
                            string content = MyClasses.MyLocalizationManager.LoadKey("_REWIND_IAP_CONTENT");
                            string upperLeftButtonText = MyClasses.MyLocalizationManager.LoadKey("_REWIND_IAP_WATCH_AD").ToUpper();
                            string removeAdsPrice = IAPManager.removeAdsPrice;
                            // A price text containing "InvalidValue" is replaced with a fixed
                            // fallback before it is formatted into the buy label.
                            if (removeAdsPrice.Contains("InvalidValue")) {
                                removeAdsPrice = "$1.99";
                            }
                            string upperRightButtonText = string.Format(MyClasses.MyLocalizationManager.LoadKey("_REWIND_IAP_BUY").ToUpper(), removeAdsPrice);
                            rewindAdsIAPDialog = gameManager.CreateYesNoDialog("usedialog2options", title, content, upperRightButtonText, upperLeftButtonText, RemoveAdsThisGame, OnRewindYes, true, true, OnRewindNo);
                            // Returning here keeps the default ad confirmation below from opening
                            // on top of the offer.
                            return;
                        }
                    }
                    gameManager.PlayGameScene.isInterruptedByRewindRewardVideo = true;
                    gameManager.PlayGameScene.skipShowingAdOnResume = true;

                    string confirmTitle = MyClasses.MyLocalizationManager.LoadKey("_REWIND_HEADER").ToUpper();
                    string confirmContent = string.Format(MyClasses.MyLocalizationManager.LoadKey("_REWIND_CONTENT_FREEMIUM"), GameConfigs.rewindDuration);

                    // Confirming leads to OnRewindYes and the interstitial; the close handler is
                    // attached afterwards so closing resumes the game through OnRewindNo.
                    confirmDialog = gameManager.CreateConfirmationDialogWithCloseButton(string.Empty, confirmTitle, confirmContent, OnRewindYes);
                    confirmDialog.closeAction += OnRewindNo;
                }
            }
        }
    }

    /// <summary>
    /// Builds a fan of num - 1 one-degree triangles around the origin from the seed vertices, e.g.
    /// num 180 adds 179 triangles and 181 vertices; values below 3, including negatives, hide the
    /// disc instead.
    /// </summary>
    public void MakeCircle(int num) {
        if (num < 3) {
            m_CooldownObject.SetActive(false);
            return;
        } else {
            m_CooldownObject.SetActive(true);
            // Clearing first lets a new vertex array be assigned without the old triangle indices
            // pointing past its end.
            mesh.Clear();

            // Each step adds a triangle of the centre, the newest and the previous rim vertex,
            // then appends the newest vertex rotated one more step.
            for (int i = 0; i < num - 1; i++) {
                triangleList.Add(0);
                triangleList.Add(vertexList.Count - 1);
                triangleList.Add(vertexList.Count - 2);
                vertexList.Add(quaternion * vertexList[vertexList.Count - 1]);
            }

            mesh.vertices = vertexList.ToArray();
            mesh.triangles = triangleList.ToArray();

            m_MeshFilter.mesh = mesh;

            // The same Mesh object is reused every frame, so the buffers go back to the three
            // seeds for the next call.
            triangleList.Clear();
            vertexList.Clear();
            vertexList.Add(new Vector3(0, 0, 0));
            vertexList.Add(new Vector3(0, m_CircleRadius, 0));
            vertexList.Add(quaternion * vertexList[1]);
        }
    }


    #region Common

    /// <summary>
    /// Offline, a sign-in-required dialog is shown whose retry re-enters OnRewindButtonClicked;
    /// online, a purchase starts only when no loading dialog is open, so a second tap while one is
    /// processing does nothing.
    /// </summary>
    public void RemoveAdsThisGame(string data = null) {
        if (!NetworkManager.Instance.IsConnect) {
            gameManager.CreateNoInternetSignInRequiredDialog(OnRewindButtonClicked, null, null, this);
            return;
        }

        if (GameManager.mLoadingDialog == null) {
            purchaseItem("RemoveAdsThisGame");
        }
    }

    /// <summary>
    /// Any open loading dialog is closed and replaced by one whose button is disabled; the static
    /// GameManager.mLoadingDialog is what the purchase callbacks close later.
    /// </summary>
    public void purchaseItem(string productID, bool isSubscription = false) {
        PhoenixDebug.Log("TPX - purchaseItem CALLED");

        if (GameManager.mLoadingDialog != null) {
            GameManager.mLoadingDialog.FinishedLoading(string.Empty);
            GameManager.mLoadingDialog = null;
        }
        GameManager.mLoadingDialog = gameManager.CreateLoadingDialog(string.Empty, MyClasses.MyLocalizationManager.LoadKey("_DIALOG_PURCHASE_NO_ADS_PROCESSING"), null);
        GameManager.mLoadingDialog.SetActiveButton(false);

        // Both purchase kinds report through the same success and failure callbacks.
        if (!isSubscription) {
            //	Normal IAP buy
            iapManager.purchaseProduct(productID, OnPurchaseSuccessed, OnPurchaseFailed);
        } else {
            //	Subscription buy
            iapManager.purchaseSubscription(productID, OnPurchaseSuccessed, OnPurchaseFailed);
        }

    }


    /// <summary>
    /// A purchase of the configured subscription item is flagged as a subscriber purchase; the
    /// loading dialog is replaced while the account manager verifies the payment, and the reply
    /// arrives in _OnCheckPayment.
    /// </summary>
    private void OnPurchaseSuccessed(OnePF.Purchase purchaseInfo) {
        PhoenixDebug.Log("TPX - OnPurchaseSuccess CALLED");
        bool isGTPSubscriber = false;
        if (purchaseInfo.Sku == GameConfigs.Android_SubscriptionItem) {
            isGTPSubscriber = true;
        }

        //	PURCHASE SUCCESS
        PhoenixDebug.Log("TPX - OnPurchaseSuccessed: " + purchaseInfo);
        if (GameManager.mLoadingDialog != null) {
            GameManager.mLoadingDialog.FinishedLoading(string.Empty);
            GameManager.mLoadingDialog = null;
        }

        if (purchaseInfo != null) {
            GameManager.mLoadingDialog = gameManager.CreateLoadingDialog(string.Empty, MyClasses.MyLocalizationManager.LoadKey("_DIALOG_PURCHASE_NO_ADS_PROCESSING"), null);
            GameManager.mLoadingDialog.SetActiveButton(false);
            // The currency comes from iapManager.selectedSku, which _OnCheckPayment sets to null
            // afterwards.
            _accManager.VerifyGooglePayment(purchaseInfo, iapManager.selectedSku.CurrencyCode, _OnCheckPayment, isGTPSubscriber);
        }
    }

    void _OnCheckPayment(string msg) {
        PhoenixDebug.Log("TPX - _OnCheckPayment CALLED - PAYMENT ID: " + msg);

        //	Reset selectedSku
        bool isBasicNoAdsPurchase = false;
        if (iapManager.selectedSku.Sku == "RemoveAdsAllGames") {
            isBasicNoAdsPurchase = true;
        }
        // selectedSku is cleared on every reply, successful or not.
        iapManager.selectedSku = null;
        // An empty reply and a reply with "ERROR:" both end the flow: the loading dialog is closed
        // and the game resumes, as after a failed purchase. Any other reply is treated as the
        // payment id.
        if (string.IsNullOrEmpty(msg) || msg.Contains("ERROR:")) {
            if (GameManager.mLoadingDialog != null) {
                GameManager.mLoadingDialog.FinishedLoading(string.Empty);
                GameManager.mLoadingDialog = null;
            }
            OnRewindNo();
        }
        // An empty reply gets a generic cannot-buy message, while an "ERROR:" reply is shown to
        // the player as received.
        if (string.IsNullOrEmpty(msg)) {
            GameManager.CreateConfirmationDialog(string.Empty, MyClasses.MyLocalizationManager.LoadKey("_DIALOG_TITLE_PURCHASE_NO_ADS_ERROR"), MyClasses.MyLocalizationManager.LoadKey("_DIALOG_CONTENT_PURCHASE_NO_ADS_ERROR_CANT_BUY"));
        } else
        if (msg.Contains("ERROR:")) {
            GameManager.CreateConfirmationDialog(string.Empty, MyClasses.MyLocalizationManager.LoadKey("_DIALOG_TITLE_PURCHASE_NO_ADS_ERROR"), msg);
        } else {
            // On success, confirming or closing the success dialog both lead to ClampUserRole with
            // the payment id from msg.
            FirebaseSubscribeTopic.SubscribeUserPays();
            string confirmTitle = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_TITLE_PURCHASE_NO_ADS_SUCCESS");
            string confirmContent = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_CONTENT_PURCHASE_NO_ADS_SUCCESS");
            dialogNoAdsPurchaseSuccess = GameManager.CreateConfirmationDialog(string.Empty, confirmTitle, confirmContent);
            dialogNoAdsPurchaseSuccess.confirmAction = ClampUserRole;
            dialogNoAdsPurchaseSuccess.closeAction = _ => ClampUserRole(msg);
            dialogNoAdsPurchaseSuccess.confirmData = msg;
        }
    }

    /// <summary>
    /// The loading dialog is closed and the game resumes on every failure; only a message
    /// containing "Item Already Owned" gets its own dialog, and other failures resume without one.
    /// </summary>
    void OnPurchaseFailed(int error, string message) {
        PhoenixDebug.LogError("TPX - OnPurchaseFailed: eror: " + error + " ; message: " + message);
        //	PURCHASE FAILED

        if (GameManager.mLoadingDialog != null) {
            GameManager.mLoadingDialog.FinishedLoading(string.Empty);
            GameManager.mLoadingDialog = null;
        }

        //	Create error confirmation dialog
        if (message.Contains("Item Already Owned")) {
            GameManager.CreateConfirmationDialog(string.Empty, MyClasses.MyLocalizationManager.LoadKey("_DIALOG_TITLE_PURCHASE_NO_ADS_ERROR"), MyClasses.MyLocalizationManager.LoadKey("_DIALOG_CONTENT_PURCHASE_NO_ADS_ERROR_ALREADY_OWNED"));
        }
        OnRewindNo();
    }

    /// <summary>
    /// The loading dialog is closed and the role update is requested, and the rewind runs at once
    /// without waiting for ClampUserRoleCallback.
    /// </summary>
    void ClampUserRole(string paymentID) {
        PhoenixDebug.Log("TPX - ClampUserRole: " + paymentID);

        //	Close loading dialog after payment check
        if (GameManager.mLoadingDialog != null) {
            PhoenixDebug.Log("TPX - ClampUserRole - GameManager.mLoadingDialog != null - CLOSING mLoadingDialog");
            GameManager.mLoadingDialog.FinishedLoading(string.Empty);
            GameManager.mLoadingDialog = null;
        }

        _accManager.ClampUserRole(paymentID, ClampUserRoleCallback);
        Rewind();
    }

    /// <summary>
    /// An "ERROR:" reply is split after its last colon, e.g. "ERROR:120" gives "120", which gets
    /// its own dialog; other codes are shown only after an internet check, through ClampUser_Error.
    /// </summary>
    void ClampUserRoleCallback(string msg) {
        PhoenixDebug.Log("ClampUserRoleCallback.msg: " + msg);
        if (msg.Contains("ERROR:")) {
            string error = msg.Substring(msg.LastIndexOf(":") + 1);
            //	Confirmation
            PhoenixDebug.Log("Cannot upgrade User's Role");
            if (error == "120") {
                string confirmTitle = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_TITLE_UPDATE_USER_ERROR_ALREADY_USE");
                string confirmContent = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_CONTENT_UPDATE_USER_ERROR_ALREADY_USE");
                GameManager.CreateConfirmationDialog(string.Empty, confirmTitle, confirmContent);
            } else {
                // Check internet before show Confirmation
                StartCoroutine(ServicesManager.Instance.checkInternetConnection(ClampUser_Error));
            }
        } else {
            // The text is chosen by premium status first, then subscription; if neither holds, the
            // dialog opens with empty content.
            string msgContent = string.Empty;
            if (AccountManager.Instance.IsPremiumUser) {
                msgContent = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_CONTENT_REMOVE_ADS_THIS_GAME");
            } else if (AccountManager.Instance.IsSubscribeUser) {
                msgContent = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_CONTENT_REMOVE_ADS_ALL_GAME");
            }
            PhoenixDebug.Log("TPX - CLAMP USER ROLE CALLBACK\n" +
                     " - IS PREMIUM USER: " + AccountManager.Instance.IsPremiumUser + "\n" +
                     " - IS NO ADS VERSION: " + AccountManager.Instance.IsNoAdsVersion
            );
            dialogRemoveAdConfirmed = GameManager.CreateConfirmationDialog(string.Empty, MyClasses.MyLocalizationManager.LoadKey("_REMOVE_ADS_TITLE"), msgContent, CloseAllDialogsAfterBuyingNoAdsSuccess);
            // The game scene refreshes its ads and no-ads button to match the new role.
            gameManager.PlayGameScene.GameSceneComponent.UpdateAds();
            gameManager.PlayGameScene.GameSceneComponent.UpdateNoAdsButton();
        }
    }

    /// <summary>
    /// Offline, a connection error is shown; online, a restore-failed dialog is shown instead.
    /// </summary>
    void ClampUser_Error(bool isConnected) {
        if (!isConnected) {
            //	Show No internet
            ServicesManager.Instance.showConnectionError();
        } else {
            //	Show restore failed confirmation dialog
            string confirmTitle = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_TITLE_RESTORE_PURCHASE_ERROR");
            string confirmContent = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_CONTENT_RESTORE_PURCHASE_ERROR");
            GameManager.CreateConfirmationDialog(string.Empty, confirmTitle, confirmContent);
        }
    }


    void CloseAllDialogsAfterBuyingNoAdsSuccess(string msg = "") {
        sceneController.CurrentGameScene.CloseAllDialog(dialogRemoveAdConfirmed);
    }
    #endregion


    #region IAP

    /// <summary>
    /// Rewind is subscribed to the interstitial dismissal so it runs when the ad closes, and Rewind
    /// removes the subscription itself.
    /// </summary>
    public void OnRewindYes(string data = null) {
        if (confirmDialog != null && confirmDialog.closeAction != null) {
            confirmDialog.closeAction -= OnRewindYes;
        }

        m_adManager.SendRewindEvent("af_rewind_freemium_ad_view_accepted");
        m_adManager.skipShowingAdOnResume = true;
        m_adManager.onActionInterstitialDismissedEvent += Rewind;

        // When no interstitial is ready, a foreground load is started with 3 attempts, and the
        // tracking fields are stored on the ads manager instead of sending the event now.
        if (m_adManager.IsInterstitialLoaded) {
            m_adManager.ShowInterstitial();
            m_adManager.sendAppsFlyerAdViewEvent("successful_view", "rewind_game", string.Empty);
        } else {
            PhoenixDebug.Log("#RW - #ADS - PlayGameScene INTERSTITIAL NOT LOADED, START CALLING IN FOREGROUND");
            m_adManager.interstitialReloadAttempts = 3;
            m_adManager.LoadInterstitialInForeground();
            m_adManager.NextTrackingEventType = "successful_view";
            m_adManager.NextTrackingEventPoint = "rewind_game";
        }
    }

    /// <summary>
    /// Clears the ad flags, resumes the game only when the phoenix manager is set, plays the close
    /// sound if sound is on, and logs the freemium rejection event on every path that reaches it,
    /// including failed purchases.
    /// </summary>
    public void OnRewindNo(string data = null) {
        gameManager.PlayGameScene.isInterruptedByRewindRewardVideo = false;
        gameManager.PlayGameScene.skipShowingAdOnResume = false;
        if (m_phoenixManager) {
            gameManager.PlayGameScene.ReturnToGame();
        }

        if (gameManager.SOUND_ENABLE) {
            AudioController.PlaySfx(SFX_ID.CLOSE);
        }

        m_adManager.SendRewindEvent("af_rewind_freemium_ad_view_rejected");
    }

    /// <summary>
    /// Only no-ads versions log the premium event here; the count is persisted before anything else
    /// so the offer schedule survives a restart.
    /// </summary>
    void Rewind(string data = null) {
        if (AccountManager.Instance.IsNoAdsVersion) {
            m_adManager.SendRewindEvent("af_rewind_premium_ad_view_accepted");
        }

        rewindCount++;
        PlayerPrefs.SetInt("key_rewindCount", rewindCount);

        gameManager.PlayGameScene.isInterruptedByRewindRewardVideo = false;
        gameManager.PlayGameScene.skipShowingAdOnResume = false;
        // Removing a handler that was never added is a no-op for C# events, so direct calls from
        // the confirmation and purchase paths are fine.
        m_adManager.onActionInterstitialDismissedEvent -= Rewind;

        // Restarting the countdown and clearing the flag disables the button again until the next
        // full wait.
        m_TimeCooldown = m_TimeCooldownMax;
        m_CanRewind = false;

        // The rewind video and sound play only when the phoenix manager is set.
        if (m_phoenixManager) {
            gameManager.PlayGameScene.ReturnToGameOnRewind();
            m_phoenixManager.PlayReWindVideo();
            rewindAudio.Play();
        }
    }


    #endregion
}
