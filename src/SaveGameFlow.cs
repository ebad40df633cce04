/// <summary>
/// Save game flow.
/// </summary>
public enum SaveGameFlow
{
    /// <summary>
    /// NONE means no step is waiting.
    /// </summary>
    NONE,
    START_SAVE,
    CHECKING_SIGNIN,
    CHECKING_SHOW_ADS,
    SHOW_ADS,
    SAVE,
    /// <summary>
    /// FORCE_SAVE saves without showing an ad.
    /// </summary>
    FORCE_SAVE
}
