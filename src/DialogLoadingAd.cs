/*
 * Dialog that waits for an ad to load. It reads its settings from JSON in OnLoaded, then starts
 * the load in OnOpen and listens to the ads manager's loaded and failed events. Failures are
 * retried until tryCount runs out, and a per-frame timeout forces a final failure. The end result
 * goes to onFinishedLoad, and the dialog then either closes or shows a failure message with a done
 * button. Only one ad type is acted on, checked in the order interstitial, rewarded video, cross
 * promotion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MyClasses;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DialogLoadingAd : BaseGameDialog
{
    private GameObject mCanvas;
    private MainMenuScene mainMenuScene;
    private PlayGameScene playGameScene;
    
    public Text txtTitle;
    public Text txtButtonDone;
    public GameObject goButtonDone;
    
    /// <summary>
    /// Sender is the current DialogLoadingAd object
    /// </summary>
    /// <param name="sender">Sender.</param>
    public delegate void OnButtonDoneClicked(GameObject sender);
	public  OnButtonDoneClicked onButtonDoneClicked;
    AdsManager _adManager;
    
    /// <summary>
    /// These flags pick the ad type; the event handlers ignore events for any type whose flag is
    /// off.
    /// </summary>
    public bool loadInterstitial = false;
    public bool loadRewardedVideoFyber = false;
    public bool loadCrossPromotion = false;
    public bool autoClose = false;
    /// <summary>
    /// Number of retries left after the first attempt; with 2 there are three load attempts before
    /// failure is reported.
    /// </summary>
    public int tryCount = 1;
    public Action<bool> onFinishedLoad;
    /// <summary>
    /// Seconds left before a forced failure; any negative value means the timer is stopped.
    /// </summary>
    float timeOut = 0;
    /// <summary>
    /// The ads manager is found through the scene's canvas component. That only works in the
    /// "MainMenu" and "Game" scenes; any other scene leaves _adManager null.
    /// </summary>
    void Awake()
    {
        mCanvas = GameObject.FindGameObjectWithTag("Canvas");
        switch (SceneManager.GetActiveScene().name) {
            case "MainMenu":
                
                mainMenuScene = mCanvas.GetComponent<MainMenuScene> ();
                _adManager = mainMenuScene.GameSceneComponent.GetAdsManager ();
                
                break;
            case "Game" :
                
                playGameScene = mCanvas.GetComponent<PlayGameScene> ();
                _adManager = playGameScene.GameSceneComponent.GetAdsManager ();
                
                break;
        }
    }
    /// <summary>
    /// Null data keeps the previous settings. For the ad-type and autoclose keys only their
    /// presence counts, not their value.
    /// </summary>
    public override void OnLoaded(string data){
        if (data != null) {
            IDictionary      dict = (IDictionary)MoPubInternal.ThirdParty.MiniJSON.Json.Deserialize(data);

            if (dict != null) {
                if(dict.Contains("title")){
                    txtTitle.text = MyLocalizationManager.LoadKey(dict["title"].ToString());
                }

                if(dict.Contains("btn-text-1")){
                    txtButtonDone.text = MyLocalizationManager.LoadKey(dict["btn-text-1"].ToString());
                }
                loadInterstitial = false;
                loadRewardedVideoFyber = false;
                loadCrossPromotion = false;
                autoClose = false;
                if(dict.Contains("interstitial")){
                    loadInterstitial = true;
                }else{
                    loadInterstitial = false;
                }

                if(dict.Contains("rewardedvideofyber")){
                    loadRewardedVideoFyber = true;
                }else{
                    loadRewardedVideoFyber = false;
                }

                if(dict.Contains("crosspromotion")){
                    loadCrossPromotion = true;
                }else{
                    loadCrossPromotion = false;
                }
                
                if(dict.Contains("count")){
                    int outRes;
                    // The value is read as a string. If it can't be parsed, TryParse yields 0,
                    // which means no retries.
                    int.TryParse( (string)dict["count"], out outRes );
                    tryCount = outRes;
                }else{
                    tryCount = 1;
                }
                if(dict.Contains("timeout")){
                    int outRes;
                    int.TryParse( (string)dict["timeout"], out outRes );
                    timeOut = outRes;
                }else{
                    // Without a "timeout" key the dialog waits 10 seconds.
                    timeOut = 10;
                }
                if(dict.Contains("autoclose")){
                    autoClose = true;
                }else{
                    autoClose = false;
                }
                
            }
        }
    }
    /// <summary>
    /// Counts timeOut down each frame; on crossing below zero it stops listening to the ads manager
    /// and forces a final failure for the active ad type. After that timeOut stays negative, so
    /// this fires only once per load; a successful load sets it negative, so it never fires.
    /// </summary>
    public override void OnUpdateDialog(){
        base.OnUpdateDialog ();
        if (timeOut >= 0) {
            timeOut -= Time.deltaTime;
            if (timeOut < 0) {
                // Setting tryCount to 0 makes the forced failure call below take the final branch
                // instead of retrying. Unsubscribing first means a load event that arrives late is
                // no longer handled.
                tryCount = 0;

                _adManager.onActionInterstitialLoadedEvent -= onActionInterstitialLoadedEvent;
                _adManager.onActionInterstitialFailedEvent -= onActionInterstitialFailedEvent;

                _adManager.onActionRewardedVideoFyberLoadedEvent -= onActionRewardedVideoFyberLoadedEvent;
                _adManager.onActionRewardedVideoFyberFailedEvent -= onActionRewardedVideoFyberFailedEvent;

                _adManager.onActionCrossPromotionLoadedEvent -= onActionCrossPromotionLoadedEvent;
                _adManager.onActionCrossPromotionFailedEvent -= onActionCrossPromotionFailedEvent;
                if (loadInterstitial) {
                    onActionInterstitialFailedEvent ("timeout");
                } else if (loadRewardedVideoFyber) {
                    onActionRewardedVideoFyberFailedEvent ("timeout");
                } else if (loadCrossPromotion) {
                    onActionCrossPromotionFailedEvent ("timeout");
                }
            }
        }
    }
    /// <summary>
    /// Reloads the interstitial in the background 0.2 seconds after the dialog closes on failure or
    /// on the done button.
    /// </summary>
    IEnumerator PendingCalbackFalseAds(){
        yield return new WaitForSeconds(0.2f);
        _adManager.LoadInterstitialInBackground (false);
    }
    /// <summary>
    /// Used when the interstitial is already loaded. The loaded handler runs 0.2 seconds later, not
    /// inside OnOpen.
    /// </summary>
    IEnumerator PendingCalbackFinishLoadAds(){
        yield return new WaitForSeconds(0.2f);
        onActionInterstitialLoadedEvent (string.Empty);
    }
    public override void OnOpen(string data){
        // Without a connection the dialog closes at once and returns before subscribing, so no ad
        // events reach it.
        if (!NetworkManager.Instance.IsConnect) {
            OnCloseClicked (null);
            return;
        }
        base.OnOpen (data + "NO_SFX");
        _adManager.onActionInterstitialLoadedEvent += onActionInterstitialLoadedEvent;
        _adManager.onActionInterstitialFailedEvent += onActionInterstitialFailedEvent;

        _adManager.onActionRewardedVideoFyberLoadedEvent += onActionRewardedVideoFyberLoadedEvent;
        _adManager.onActionRewardedVideoFyberFailedEvent += onActionRewardedVideoFyberFailedEvent;

        _adManager.onActionCrossPromotionLoadedEvent += onActionCrossPromotionLoadedEvent;
        _adManager.onActionCrossPromotionFailedEvent += onActionCrossPromotionFailedEvent;
        // The first flag that is set decides the path. Cross promotion starts nothing here and
        // only waits for events. With no flag set there is nothing to wait for, so the done button
        // is shown at once.
        if (loadInterstitial) {
            if ( !_adManager.IsInterstitialLoaded) {
                _adManager.LoadInterstitialInBackground (false);
            }else {

                StartCoroutine ("PendingCalbackFinishLoadAds");
            }
        }else if(loadRewardedVideoFyber){
            this._adManager.LoadFyberRewardVideoInForeground ();
        }else if(loadCrossPromotion){
            
        }else{
            SetActiveButtonDone (true);
        }

    }

    /// <summary>
    /// Removes every handler OnOpen added, so a closed dialog stops reacting to ad events.
    /// </summary>
    public override void OnClose(string data){ 
        base.OnClose (data);

        _adManager.onActionInterstitialLoadedEvent -= onActionInterstitialLoadedEvent;
        _adManager.onActionInterstitialFailedEvent -= onActionInterstitialFailedEvent;

        _adManager.onActionRewardedVideoFyberLoadedEvent -= onActionRewardedVideoFyberLoadedEvent;
        _adManager.onActionRewardedVideoFyberFailedEvent -= onActionRewardedVideoFyberFailedEvent;

        _adManager.onActionCrossPromotionLoadedEvent -= onActionCrossPromotionLoadedEvent;
        _adManager.onActionCrossPromotionFailedEvent -= onActionCrossPromotionFailedEvent;
    }

    void onActionInterstitialLoadedEvent(string obj){
        if(!loadInterstitial){
            return;
        }
        // A negative timeOut stops the countdown in OnUpdateDialog.
        timeOut = -1;
        if (onFinishedLoad != null) {
            onFinishedLoad (true);
        }
    }

    void onActionInterstitialFailedEvent(string obj){
        if(!loadInterstitial){
            return;
        }
        if (tryCount <= 0) {
            if (onFinishedLoad != null) {
                onFinishedLoad (false);
            }
            if (autoClose) {
                OnCloseClicked (string.Empty);
                StartCoroutine ("PendingCalbackFalseAds");
            } else {
                SetTitle (MyLocalizationManager.LoadKey("_DIALOG_ADS_LOADING_FAILED"));
                SetButtonDoneText (MyLocalizationManager.LoadKey("_DIALOG_BUTTON_OK"));
                SetActiveButtonDone (true);
            }
        } else {
            // Each failure uses up one retry and starts a new background load, whose result comes
            // back through these same handlers.
            tryCount--;
            _adManager.LoadInterstitialInBackground (false);
        }
    }

    void onActionRewardedVideoFyberLoadedEvent(string obj){
        if (!loadRewardedVideoFyber) {
            return;
        }
        timeOut = -1;
        if (onFinishedLoad != null) {
            onFinishedLoad (true);
        }
    }

    void onActionRewardedVideoFyberFailedEvent(string obj){
        if(!loadRewardedVideoFyber){
            return;
        }

        if (tryCount <= 0) {
            if (onFinishedLoad != null) {
                onFinishedLoad (false);
            }
            if (autoClose) {
                OnCloseClicked (string.Empty);
            } else {
                SetTitle (MyLocalizationManager.LoadKey("_DIALOG_ADS_LOADING_FAILED"));
                SetButtonDoneText (MyLocalizationManager.LoadKey("_DIALOG_BUTTON_OK"));
                SetActiveButtonDone (true);
            }
        } else {
            tryCount--;
            _adManager.LoadFyberRewardVideoInForeground ();
        }
    }
    void onActionCrossPromotionLoadedEvent(string obj){
        if (!loadCrossPromotion) {
            return;
        }
        timeOut = -1;
        if (onFinishedLoad != null) {
            onFinishedLoad (true);
        }
    }

    void onActionCrossPromotionFailedEvent(string obj){
        if(!loadCrossPromotion){
            return;
        }

        if (tryCount <= 0) {
            if (onFinishedLoad != null) {
                onFinishedLoad (false);
            }
            if (autoClose) {
                OnCloseClicked (string.Empty);
            } else {
                SetTitle (MyLocalizationManager.LoadKey("_DIALOG_ADS_LOADING_FAILED"));
                SetButtonDoneText (MyLocalizationManager.LoadKey("_DIALOG_BUTTON_OK"));
                SetActiveButtonDone (true);
            }
        } else {
            // Unlike the other failure handlers, this one only uses up a retry and starts no new
            // load.
            tryCount--;
        }
    }

    /// <summary>
    /// The done callback runs before the dialog closes.
    /// </summary>
    public void OnButtonClicked()
    {
        if(onButtonDoneClicked != null)
        {
            onButtonDoneClicked( gameObject);
        }
        OnCloseClicked (string.Empty);
        StartCoroutine ("PendingCalbackFalseAds");
    }

    public void SetActiveButtonDone(bool value) {
        goButtonDone.SetActive(value);
    }
    
    public void SetTitle(string value)
    {
        txtTitle.text = value;
    }
    
    public void SetButtonDoneText(string value)
    {
        txtButtonDone.text = value;
    }

}
