/// <summary>
/// S f x__ I.
/// </summary>
public enum SFX_ID
{
    /// <summary>
    /// The select.
    /// </summary>
    SELECT,
    /// <summary>
    /// The cancel.
    /// </summary>
    CANCEL,
    /// <summary>
    /// The open.
    /// </summary>
    OPEN,
    /// <summary>
    /// The close.
    /// </summary>
    CLOSE,
    /// <summary>
    /// The pop.
    /// </summary>
    POP
}
