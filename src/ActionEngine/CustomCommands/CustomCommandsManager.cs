/*
 * Keeps the user's custom commands in memory: Initialize loads them from a JSON array, and
 * GetAllCustomCommands hands out copies of the list. One lazily created instance serves the
 * process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Evritra.Voice.Common;
using Newtonsoft.Json;

namespace Evritra.Voice.ActionEngine.CustomCommands
{
    /// <summary>
    /// The user's custom commands, loaded from the JSON commands file.
    /// </summary>
    public class CustomCommandsManager
    {
        private static readonly object _sLock = new object();
        private static CustomCommandsManager _instance;

        private List<CustomCommand> _commands = new List<CustomCommand>();

        public static CustomCommandsManager Instance
        {
            get
            {
                lock (_sLock)
                {
                    return _instance ?? (_instance = new CustomCommandsManager());
                }
            }
        }

        /// <summary>
        /// Loads the commands file, a JSON array of commands. A missing or unreadable file means
        /// no commands.
        /// </summary>
        public void Initialize(string path)
        {
            var commands = new List<CustomCommand>();
            try
            {
                if (File.Exists(path))
                {
                    // A file holding the JSON null deserializes to null, which falls back to the
                    // empty list.
                    commands = JsonConvert.DeserializeObject<List<CustomCommand>>(File.ReadAllText(path)) ?? commands;
                }
            }
            catch (Exception ex)
            {
                // After a read or parse failure, commands is still the empty list.
                Logger.Instance.Error(nameof(CustomCommandsManager), "Initialize", "Failed for {0}", ex.Message);
            }
            // The list is replaced even when the file is missing or bad, so a later Initialize can
            // clear commands that were loaded before.
            _commands = commands;
            Logger.Instance.Info(nameof(CustomCommandsManager), "Initialize", "{0} commands loaded from {1}", commands.Count, path);
        }

        public List<CustomCommand> GetAllCustomCommands()
        {
            // Returns a new list, so callers can't add or remove the manager's commands; the
            // command objects themselves are shared.
            return new List<CustomCommand>(_commands);
        }
    }
}
