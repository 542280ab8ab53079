using System;
using System.IO;

namespace Evritra.Voice.Common
{
    /// <summary>
    /// Where the client keeps its files: a folder under the user's application data, which holds
    /// the client config, the logs and the custom commands.
    /// </summary>
    public static class Paths
    {
        public static string DataFolder => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Evritra", "Voice");

        public static string ConfigFilename => Path.Combine(DataFolder, "client.ini");

        public static string LogFolder => Path.Combine(DataFolder, "logs");

        public static string CustomCommandsFilename => Path.Combine(DataFolder, "customcommands.json");
    }
}
