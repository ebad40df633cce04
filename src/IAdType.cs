/// <summary>
/// I ad type.
/// </summary>
public enum IAdType
{
    /// <summary>
    /// The admob.
    /// </summary>
    Admob,
    /// <summary>
    /// The ad colony.
    /// </summary>
    AdColony,
    /// <summary>
    /// The chartboost.
    /// </summary>
    Chartboost,
    /// <summary>
    /// The facebook.
    /// </summary>
    Facebook,
    /// <summary>
    /// The mopub.
    /// </summary>
    Mopub,
    /// <summary>
    /// The media brix.
    /// </summary>
    MediaBrix,
    /// <summary>
    /// The tapjoy.
    /// </summary>
    Tapjoy,
    /// <summary>
    /// The unity ads.
    /// </summary>
    UnityAds,
    /// <summary>
    /// The vungle.
    /// </summary>
    Vungle,
	/// <summary>
	/// The noah pass.
	/// </summary>
	NoahPass,
	/// <summary>
	/// The AppLovin.
	/// </summary>
	AppLovin,
}
