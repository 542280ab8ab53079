/*
 * Writes leveled, timestamped lines to client.log in a folder. The level and folder are taken from
 * the client config when the single instance is created and again on RefreshConfig2LogLevel. Every
 * public level method goes through one filter, format and append path, and appends are serialized
 * on the same lock that guards the instance.
 */
using System;
using System.IO;
using System.Threading;
using Evritra.Voice.Common.Logging;

namespace Evritra.Voice.Common
{
    /// <summary>
    /// Writes timestamped, leveled lines to the client log file in ClientConfigManager's log
    /// folder.
    /// </summary>
    public class Logger
    {
        private static readonly object _sLock = new object();
        private static Logger _instance;

        private LogLevel _level;

        private string _folder;

        public static Logger Instance
        {
            get
            {
                lock (_sLock)
                {
                    return _instance ?? (_instance = new Logger());
                }
            }
        }

        private Logger()
        {
            RefreshConfig2LogLevel();
        }

        /// <summary>
        /// Takes the level and the log folder from the client config again.
        /// </summary>
        public void RefreshConfig2LogLevel()
        {
            // Both properties read with logging off. A Read that logged would call Logger.Instance
            // while this constructor runs, before _instance is set, and would build another
            // Logger.
            _level = ClientConfigManager.Instance.ClientLogLevel;
            _folder = ClientConfigManager.Instance.ClientLogPath;
        }

        public void Debug(string className, string method, string format, params object[] args)
        {
            Write(LogLevel.Debug, className, method, format, args);
        }

        public void Info(string className, string method, string format, params object[] args)
        {
            Write(LogLevel.Info, className, method, format, args);
        }

        public void Warn(string className, string method, string format, params object[] args)
        {
            Write(LogLevel.Warn, className, method, format, args);
        }

        public void Error(string className, string method, string format, params object[] args)
        {
            Write(LogLevel.Error, className, method, format, args);
        }

        private void Write(LogLevel level, string className, string method, string format, object[] args)
        {
            // Levels compare by number. With Warn (2) configured, Debug (0) and Info (1) are
            // dropped; Off (4) drops every line, since no method writes at Off.
            if (level < _level)
            {
                return;
            }
            string message = format;
            // Without arguments the format is used as is, so braces in a plain message cause no
            // error.
            if (args != null && args.Length > 0)
            {
                try
                {
                    message = string.Format(format, args);
                }
                catch (FormatException)
                {
                    // For instance, the format "{1}" with the single argument 5 gives "{1} 5".
                    message = format + " " + string.Join(", ", args);
                }
            }
            string line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] [{Thread.CurrentThread.ManagedThreadId}] {className}.{method}: {message}";
            try
            {
                lock (_sLock)
                {
                    // The folder is created on each write, so a deleted folder comes back.
                    Directory.CreateDirectory(_folder);
                    File.AppendAllText(Path.Combine(_folder, "client.log"), line + Environment.NewLine);
                }
            }
            catch (IOException)
            {
                // A log line that can't be written is dropped; logging never stops the caller.
            }
        }
    }
}
