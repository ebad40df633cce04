/*
 * Pauses the game around interstitial ads and resumes it when an ad cannot be shown or is
 * dismissed. A scene first calls Init with its PlayGameScene, then calls ShowInterstitial with a
 * ROM state. The ad goes through that scene's AdsManager, and the result comes back through
 * InterstitialCallback, which drives the pause state of the scene's PhoenixManager.
 */
using UnityEngine;

public class AdsROMStateController : MonoBehaviour {
  /// <summary>
  /// Set by the most recent Awake, so Instance is null until this component has woken and then
  /// points at the last one that did.
  /// </summary>
  private static AdsROMStateController m_Instance = null;
  public static AdsROMStateController Instance {
    get {
      return m_Instance;
    }
  }

  private void Awake() {
    m_Instance = this;
  }

  //Init
  private PlayGameScene m_PlayGameScene;
  /// <summary>
  /// Must run before ShowInterstitial, PauseGame or ResumeGame, each of which dereferences the
  /// stored scene.
  /// </summary>
  public void Init(PlayGameScene playGameScene) {
    m_PlayGameScene = playGameScene;
  }

  void Start() {

  }

  void Update() {

  }

  /// <summary>
  /// The game is paused before the ad is requested, so a FAILED callback resumes it at once and a
  /// shown ad leaves it paused until InterstitialDismiss.
  /// </summary>
  public void ShowInterstitial(ROMState romState, bool pauseGame = true) {
    if (pauseGame) {
      PauseGame();
    }

    // Every listed state requests a Normal interstitial with the same callback.
    switch (romState) {
      case ROMState.GAME_START:
        ShowInterstitial(InterstitialType.Normal, new InterstitialCallback(InterstitialCallback));
        break;
      case ROMState.LEVEL_ENDED:
        ShowInterstitial(InterstitialType.Normal, new InterstitialCallback(InterstitialCallback));
        break;
      case ROMState.GAME_OVER:
        ShowInterstitial(InterstitialType.Normal, new InterstitialCallback(InterstitialCallback));
        break;
    }
  }

  /// <summary>
  /// Video takes the same path as Normal. The callback fires as soon as the show call returns, so
  /// SHOWED means the ad was asked to show, not that it has closed.
  /// </summary>
  private void ShowInterstitial(InterstitialType type, InterstitialCallback callback) {
    switch (type) {
      case InterstitialType.Normal:
        if (m_PlayGameScene.GameSceneComponent.GetAdsManager().IsInterstitialLoaded) {
          m_PlayGameScene.GameSceneComponent.GetAdsManager().ShowInterstitial();
          callback.Invoke(InterstitialCallbackType.SHOWED);
        }
        else {
          callback.Invoke(InterstitialCallbackType.FAILED);
        }
        break;
      case InterstitialType.Video:
        if (m_PlayGameScene.GameSceneComponent.GetAdsManager().IsInterstitialLoaded) {
          m_PlayGameScene.GameSceneComponent.GetAdsManager().ShowInterstitial();
          callback.Invoke(InterstitialCallbackType.SHOWED);
        }
        else {
          callback.Invoke(InterstitialCallbackType.FAILED);
        }
        break;
    }
  }

  private void InterstitialCallback(InterstitialCallbackType callbackType) {
    switch (callbackType) {
      case InterstitialCallbackType.SHOWED:
        break;
      case InterstitialCallbackType.FAILED:
        ResumeGame();
        break;
      case InterstitialCallbackType.DISMISS:
        ResumeGame();
        break;
    }
  }

  public void InterstitialDismiss() {
    InterstitialCallback(InterstitialCallbackType.DISMISS);
  }

  private void PauseGame() {
    m_PlayGameScene.phoenixManager.PauseGame();
  }

  private void ResumeGame() {
    m_PlayGameScene.phoenixManager.ResumeGame();
  }
}
