/// <summary>
/// Interstitial callback.
/// </summary>
public delegate void InterstitialCallback(InterstitialCallbackType callbackType);
