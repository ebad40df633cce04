/// <summary>
/// Mopub location awareness.
/// </summary>
public enum MoPubLocationAwareness
{
    /// <summary>
    /// These are location-awareness modes.
    /// </summary>
    TRUNCATED,
    DISABLED,
    NORMAL
}
