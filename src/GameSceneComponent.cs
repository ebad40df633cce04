/*
 * Connects a game scene to the ad, purchase and account services. It resolves IAPManager,
 * GameManager and AdsManager, falling back to components on the GameCore(Clone) object. Account
 * flags then decide whether the main menu shows its native banner, whether ads are preloaded and
 * whether the no-ads button can be pressed. Menu-specific calls cast the scene to MainMenuScene.
 */
using UnityEngine;
using Phoenix;
using Zenject;
using UnityEngine.UI;

public class GameSceneComponent
{
  [Inject]
  IAPManager iapManager;

  [Inject]
  protected AdsManager _adManager;

  private BaseGameScene curGameScene;
  private GameManager gameManager;

  public GameSceneComponent(BaseGameScene gameScene) {
    curGameScene = gameScene;
    gameManager = curGameScene.GameManager;

    var gameCore = GameObject.Find("GameCore(Clone)");

    // Any reference still null after the scene is read is taken from the object named
    // GameCore(Clone).
    if (iapManager == null) {
      iapManager = gameCore.GetComponent<IAPManager>();
    }

    if (gameManager == null) {
      gameManager = gameCore.GetComponent<GameManager>();
    }

    if (_adManager == null) {
      _adManager = gameCore.GetComponent<AdsManager>();
    }
  }

  public void RestorePurchase() {
    AccountManager.Instance.CheckPurchase(iapManager.GetPurchase("RemoveAdsThisGame"), iapManager.GetPurchase("RemoveAdsAllGames"), null);
  }

  /// <summary>
  /// Update state of ads
  /// Turn off ads if purchased
  /// </summary>
  /// <param name="isSubscription">If set to <c>true</c> is subscription.</param>
  public void UpdateAds(bool isSubscription = false) {
    //check for update UnderAge user params
    if (AccountManager.Instance.IsPaidUser || AccountManager.Instance.IsUnderAge) {
      AccountManager.Instance.IsLocalPaidUser = true;
    }
    // No-ads or restricted users only get the banner hidden. For everyone else the banner is
    // refreshed, and an interstitial and the main-menu native ad are loaded if they are not loaded
    // yet.
    if (AccountManager.Instance.IsNoAdsVersion || AccountManager.Instance.IsUnderAge_And_IsInAdBlockedRegion) {
      var curScene = curGameScene as MainMenuScene;
      curScene?.HideNativeBanner();
    }
    else {
      RefreshBanner();

      //load interstitial
      if (!_adManager.IsInterstitialLoaded) {
        _adManager.LoadInterstitialInBackground(false);
      }

      if (!_adManager.IsNativeAdLoaded(AdsManager.NATIVE_ADS_MAIN_MENU_INDEX)) {
        _adManager.LoadNativeAd(AdsManager.NATIVE_ADS_MAIN_MENU_INDEX);
      }
    }
  }

  /// <summary>
  /// Worked cases: when the app is not the no-ads version, the button is enabled. In the no-ads
  /// version it is enabled only for a premium user with subscriptions allowed, so a no-ads
  /// non-premium user gets a disabled button. Scenes that are not the main menu are left untouched.
  /// </summary>
  public void UpdateNoAdsButton() {
    var curScene = curGameScene as MainMenuScene;
    if (curScene != null) {
      bool enableNoAdsButtonState = false;
      if (AccountManager.Instance.IsNoAdsVersion) {
        //user purchased no ads version
        //check if it's premium user
        if (AccountManager.Instance.IsPremiumUser) {
          if (AccountManager.Instance.isSubscriptionAllowed) {
            //if yes: enable no ads button state
            enableNoAdsButtonState = true;
          }
          else {
            enableNoAdsButtonState = false;
          }
        }
        else {
          enableNoAdsButtonState = false;
        }
      }
      else {
        enableNoAdsButtonState = true;
      }

      PhoenixDebug.Log("TPX - UPDATE NO ADS BUTTON"
                       + "\n - USER ROLE: " + AccountManager.Instance.GetUserRole().ToString()
                       + "\n - IS NO ADS: " + AccountManager.Instance.IsNoAdsVersion
                       + "\n - IS PREMIUM: " + AccountManager.Instance.IsPremiumUser
                       + "\n - IS SUBSCRIPTION: " + AccountManager.Instance.isSubscriptionAllowed
                       + "\n - ALLOW NO ADS BUTTON: " + enableNoAdsButtonState);
      //update no ads version button state
      curScene.btnNoAds.interactable = enableNoAdsButtonState;
    }
  }

  public void UpdateLeaderboardButton() {
    var curScene = curGameScene as MainMenuScene;
    if (curScene != null) {
    }
  }

  public void RefreshBanner() {
    // Subscribes only when the event has no handlers, and the handler removes itself on its first
    // call, so each refresh arms at most one one-shot reaction to the next banner load.
    if (_adManager.onActionBannerLoadedEvent == null) {
      _adManager.onActionBannerLoadedEvent += onActionBannerLoadedEvent;
    }

    var curScene = curGameScene as MainMenuScene;

    // The banner is loaded hidden; onActionBannerLoadedEvent later decides whether it is shown.
    curScene.LoadNativeBanner();
    curScene.HideNativeBanner();
  }

  void onActionBannerLoadedEvent(string arg) {
    _adManager.onActionBannerLoadedEvent -= onActionBannerLoadedEvent;

    // The loaded banner is shown only when the scene is in the foreground and the user is neither
    // no-ads nor in a blocked region; every other case hides it.
    if (curGameScene.IsForeground) {
      if (AccountManager.Instance.IsNoAdsVersion || AccountManager.Instance.IsUnderAge_And_IsInAdBlockedRegion) {
        var curScene = curGameScene as MainMenuScene;
        curScene.HideNativeBanner();
      }
      else {
        var curScene = curGameScene as MainMenuScene;
        curScene.ShowNativeBanner();
      }
    }
    else {
      var curScene = curGameScene as MainMenuScene;
      curScene.HideNativeBanner();
    }
  }

  public AdsManager GetAdsManager() {
    return _adManager;
  }

}
