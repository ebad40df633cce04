/// <summary>
/// Interstitial type.
/// </summary>
public enum InterstitialType
{
	/// <summary>
	/// Lists the kinds of interstitial ad.
	/// </summary>
	Normal,
	Video,
}
