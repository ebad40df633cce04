/// <summary>
/// Upload game flow.
/// </summary>
public enum UploadGameFlow
{
    /// <summary>
    /// NONE means no step is waiting.
    /// </summary>
    NONE,
    START_UPLOAD,
    CHECKING_FILE_EXIST,
    UPLOAD
}
