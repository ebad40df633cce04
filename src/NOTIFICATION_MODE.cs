/// <summary>
/// Notification mode.
/// </summary>
public enum NOTIFICATION_MODE
{
    /// <summary>
    /// The TEST.
    /// </summary>
    TEST,
    /// <summary>
    /// The QA.
    /// </summary>
    QA,
    /// <summary>
    /// The RELEASE.
    /// </summary>
    RELEASE
}
