namespace logger
{
    /// <summary>
    /// Niveaux des entrées du journal (indices des compteurs de ULog)
    /// </summary>
    public enum LogLevel
    {
        DEBUG = 0,
        INFO = 1,
        AUDIT = 2,
        WARN = 3,
        ERR = 4,
        CRITICAL = 5
    }
}
