namespace Evritra.Voice.Common.Logging
{
    /// <summary>
    /// Levels of the client log, lowest first. A line is written when its level is at least the
    /// configured one.
    /// </summary>
    public enum LogLevel
    {
        Debug = 0,
        Info = 1,
        Warn = 2,
        Error = 3,
        Off = 4
    }
}
