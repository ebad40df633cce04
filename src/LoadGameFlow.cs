/// <summary>
/// Load game flow.
/// </summary>
public enum LoadGameFlow
{
    /// <summary>
    /// NONE is the idle state, and each flow resets to it before running a step.
    /// </summary>
    NONE,
    START_LOAD,
    CHECKING_SIGNIN,
    SHOW_ADS,
    LOAD,
    /// <summary>
    /// FORCE_LOAD is not handled by LoadDataGameFlow.
    /// </summary>
    FORCE_LOAD,
}
