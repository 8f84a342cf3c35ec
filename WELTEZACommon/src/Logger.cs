using System;
using System.IO;

namespace ZENRATOR
{
    /// <summary>
    /// Writes log lines (time, level, class, method, message) to a file in the folder given to
    /// init. Before init every call does nothing.
    /// </summary>
    public static class Logger
    {
        private const int LevelError = 0;
        private const int LevelWarning = 1;
        private const int LevelInfo = 2;
        private const int LevelDebug = 3;

        private static readonly object _locker = new object();
        private static string _logFile;
        private static int _level = LevelInfo;

        /// <summary>
        /// Logs go to "&lt;logFolder&gt;\&lt;appName&gt;.log"; the folder is created when missing.
        /// </summary>
        public static void init(string appName, string logFolder)
        {
            lock (_locker)
            {
                try
                {
                    Directory.CreateDirectory(logFolder);
                    _logFile = Path.Combine(logFolder, appName + ".log");
                }
                catch (Exception)
                {
                    _logFile = null;
                }
            }
        }

        /// <summary>
        /// Sets the highest level written: 0 errors, 1 warnings, 2 information, 3 and up debug
        /// levels; -1 writes everything.
        /// </summary>
        public static void enable(int level)
        {
            _level = level < 0 ? int.MaxValue : level;
        }

        public static void log_error(string message, int code, string className, string method)
        {
            Write(LevelError, "ERROR", className, method, message + " (code " + code + ")");
        }

        public static void log_warning(string message, string className, string method)
        {
            Write(LevelWarning, "WARNING", className, method, message);
        }

        public static void log_info(string message, string className, string method)
        {
            Write(LevelInfo, "INFO", className, method, message);
        }

        /// <summary>
        /// Debug level 1 is written from level 3 on, level 2 from level 4 on, and so on.
        /// </summary>
        public static void log_debug(string message, int level, string className, string method)
        {
            Write(LevelDebug + Math.Max(level, 1) - 1, "DEBUG", className, method, message);
        }

        private static void Write(int level, string levelName, string className, string method, string message)
        {
            lock (_locker)
            {
                if (_logFile == null || level > _level)
                    return;
                try
                {
                    File.AppendAllText(_logFile, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}.{3}: {4}{5}",
                        DateTime.Now, levelName, className, method, message, Environment.NewLine));
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
