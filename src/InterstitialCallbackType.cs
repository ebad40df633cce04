/// <summary>
/// Interstitial callback type.
/// </summary>
public enum InterstitialCallbackType
{
    /// <summary>
    /// The showed.
    /// </summary>
    SHOWED,
    /// <summary>
    /// The failed.
    /// </summary>
    FAILED,
    /// <summary>
    /// The dismiss.
    /// </summary>
    DISMISS

}
