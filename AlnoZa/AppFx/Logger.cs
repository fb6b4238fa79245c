using System;
using System.IO;
using System.Reflection;
using AlnoZa.Utils;

namespace AlnoZa.AppFx
{
    /// <summary>
    /// Appends "time level name: message" lines to the program's log file, e.g. %TEMP%\Program.log,
    /// named after the entry assembly. Every level is enabled; a failed write is ignored.
    /// </summary>
    public class Logger : ILogWriter
    {
        private static readonly object fileLock = new object();
        private static readonly string logFile = Path.Combine(Path.GetTempPath(),
            (Assembly.GetEntryAssembly() ?? typeof(Logger).Assembly).GetName().Name + ".log");
        private readonly string name;

        private Logger(string name)
        {
            this.name = name;
        }

        public static ILogWriter GetLogger(string name)
        {
            return new Logger(name);
        }

        public bool IsDebugEnabled { get { return true; } }
        public bool IsTraceEnabled { get { return true; } }
        public bool IsInfoEnabled { get { return true; } }
        public bool IsWarningEnabled { get { return true; } }
        public bool IsErrorEnabled { get { return true; } }

        public void Debug(string message) { write("DEBUG", message); }
        public void Trace(string message) { write("TRACE", message); }
        public void Info(string message) { write("INFO", message); }
        public void Warning(string message) { write("WARNING", message); }
        public void Error(string message) { write("ERROR", message); }

        private void write(string level, string message)
        {
            try
            {
                lock (fileLock)
                {
                    File.AppendAllText(logFile, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2}: {3}{4}",
                        DateTime.Now, level, name, message, Environment.NewLine));
                }
            }
            catch {}
        }
    }
}
