namespace AlnoZa.Utils
{
    /// <summary>
    /// A named log; the Is...Enabled flags let callers skip building messages that would not be written.
    /// </summary>
    public interface ILogWriter
    {
        bool IsDebugEnabled { get; }
        bool IsTraceEnabled { get; }
        bool IsInfoEnabled { get; }
        bool IsWarningEnabled { get; }
        bool IsErrorEnabled { get; }
        void Debug(string message);
        void Trace(string message);
        void Info(string message);
        void Warning(string message);
        void Error(string message);
    }
}
