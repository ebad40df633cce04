namespace Phoenix.Output
{
    /// <summary>
    /// Where the machine reports its exceptions and log messages.
    /// </summary>
    public interface IMachineLogger
    {
        void Log(System.Exception e);
        void Log(LOG_LEVEL level, string msg);
    }
}
