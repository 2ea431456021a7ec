// Stands in for the shared CommonUtils library (CommonUtils.OsDebugLog), which is not in this
// repository and which no registry serves. Only the members that the program calls are here.
using System;
using System.IO;

namespace CommonUtils.OsDebugLog
{
    public enum LogLevel
    {
        DEBUG,
        INFO,
        ERROR,
    }

    public interface ILogger
    {
        void Log(LogLevel level, string message);
        void Log(LogLevel level, Exception ex);
    }

    /// <summary>
    /// One shared logger. Each line carries the time and level; it is appended to LogFilePath once
    /// that is set, and goes to standard error before it is.
    /// </summary>
    public class Logger : ILogger
    {
        public static Logger Instance { get; } = new Logger();

        public string LogFilePath { get; set; }

        public void Log(LogLevel level, string message)
        {
            string line = String.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}", DateTime.Now, level, message);
            if (String.IsNullOrEmpty(LogFilePath))
            {
                Console.Error.WriteLine(line);
            }
            else
            {
                File.AppendAllText(LogFilePath, line + Environment.NewLine);
            }
        }

        public void Log(LogLevel level, Exception ex)
        {
            Log(level, ex.ToString());
        }
    }
}
