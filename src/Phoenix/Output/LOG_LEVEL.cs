namespace Phoenix.Output
{
    /// <summary>
    /// Severity of a machine log message.
    /// </summary>
    public enum LOG_LEVEL
    {
        DEBUG,
        INFO,
        WARNING,
        ERROR
    }
}
