using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Evritra.Voice.Common.Logging;

namespace Evritra.Voice.Common
{
    /// <summary>
    /// Section/key string values in the client config file (Paths.ConfigFilename), kept in the
    /// "[section]" and "key=value" lines of an ini file.
    /// </summary>
    public class ClientConfigManager
    {
        private static readonly object _sLock = new object();
        private static ClientConfigManager _instance;

        public static ClientConfigManager Instance
        {
            get
            {
                lock (_sLock)
                {
                    return _instance ?? (_instance = new ClientConfigManager());
                }
            }
        }

        /// <summary>
        /// The level the client logs at, from [log] Level; Info when it is missing or unknown.
        /// </summary>
        public LogLevel ClientLogLevel
        {
            get
            {
                return Enum.TryParse(Read("log", "Level", null, false), true, out LogLevel level) ? level : LogLevel.Info;
            }
        }

        /// <summary>
        /// The folder the client logs to, from [log] Path; Paths.LogFolder when it is missing.
        /// </summary>
        public string ClientLogPath
        {
            get
            {
                var path = Read("log", "Path", null, false);
                return string.IsNullOrEmpty(path) ? Paths.LogFolder : path;
            }
        }

        public string Read(string section, string key)
        {
            return Read(section, key, null, true);
        }

        /// <summary>
        /// Gives the stored value, or defaultValue when the key is missing. logValue writes the
        /// value read to the log.
        /// </summary>
        public string Read(string section, string key, string defaultValue, bool logValue)
        {
            string value = defaultValue;
            lock (_sLock)
            {
                var lines = ReadLines();
                int index = FindKey(lines, section, key, out _);
                if (index >= 0)
                {
                    value = lines[index].Substring(lines[index].IndexOf('=') + 1);
                }
            }
            if (logValue)
            {
                Logger.Instance.Debug(nameof(ClientConfigManager), "Read", "[{0}] {1}={2}", section, key, value);
            }
            return value;
        }

        public void Write(string section, string key, string value)
        {
            Write(section, key, value, true);
        }

        /// <summary>
        /// Stores the value; null removes the key. logValue writes the value to the log.
        /// </summary>
        public void Write(string section, string key, string value, bool logValue)
        {
            lock (_sLock)
            {
                var lines = ReadLines();
                int index = FindKey(lines, section, key, out int sectionEnd);
                if (index >= 0)
                {
                    lines.RemoveAt(index);
                    sectionEnd = index;
                }
                if (value != null)
                {
                    if (sectionEnd < 0)
                    {
                        lines.Add($"[{section}]");
                        sectionEnd = lines.Count;
                    }
                    lines.Insert(sectionEnd, $"{key}={value}");
                }
                Directory.CreateDirectory(Path.GetDirectoryName(Paths.ConfigFilename));
                File.WriteAllLines(Paths.ConfigFilename, lines);
            }
            if (logValue)
            {
                Logger.Instance.Debug(nameof(ClientConfigManager), "Write", "[{0}] {1}={2}", section, key, value);
            }
        }

        private static List<string> ReadLines()
        {
            return File.Exists(Paths.ConfigFilename) ? File.ReadAllLines(Paths.ConfigFilename).ToList() : new List<string>();
        }

        /// <summary>
        /// Gives the line of the key in the section, or -1; sectionEnd is the line after the
        /// section's last line, or -1 when there is no such section.
        /// </summary>
        private static int FindKey(List<string> lines, string section, string key, out int sectionEnd)
        {
            sectionEnd = -1;
            bool inSection = false;
            for (int i = 0; i < lines.Count; i++)
            {
                var line = lines[i].Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    inSection = string.Equals(line.Substring(1, line.Length - 2), section, StringComparison.OrdinalIgnoreCase);
                    if (inSection)
                    {
                        sectionEnd = i + 1;
                    }
                    continue;
                }
                if (inSection && line.Length > 0)
                {
                    sectionEnd = i + 1;
                    int eq = line.IndexOf('=');
                    if (eq > 0 && string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    {
                        return i;
                    }
                }
            }
            return -1;
        }
    }
}
