using System;
using System.Collections.Generic;
using System.IO;
using Evritra.Voice.Common;
using Evritra.Voice.VoiceViewModel.Model.Translator;

namespace Evritra.Voice.VoiceViewModel
{
    /// <summary>
    /// The files of the subtitle and translation sessions, in the client data folder's Records
    /// folder.
    /// </summary>
    public class ViewModelFilesHelper
    {
        public static ViewModelFilesHelper Instance { get; } = new ViewModelFilesHelper();

        private readonly HashSet<string> _givenPaths = new HashSet<string>();

        public static string RecordsFolder => Path.Combine(Paths.DataFolder, "Records");

        /// <summary>
        /// A new path, without extension, for a session's files: the prefix and the time, with a
        /// number added while files of that name exist or an earlier session was given it.
        /// </summary>
        public string GetSubtitleSaveFileName(string prefix)
        {
            Directory.CreateDirectory(RecordsFolder);
            string name = Path.Combine(RecordsFolder, $"{prefix}_{DateTime.Now:yyyyMMdd_HHmmss}");
            string path = name;
            for (int i = 1; _givenPaths.Contains(path) || Directory.GetFiles(RecordsFolder, Path.GetFileName(path) + ".*").Length > 0; i++)
            {
                path = $"{name}_{i}";
            }
            _givenPaths.Add(path);
            return path;
        }

        /// <summary>
        /// Appends the sentence and its translation to the session's temporary text file.
        /// </summary>
        public void WriteTranslateItemToFile(string savePath, TranslateItem item)
        {
            try
            {
                File.AppendAllText(savePath + ".tmp", item.SourceText + Environment.NewLine + item.TargetText + Environment.NewLine + Environment.NewLine);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(nameof(ViewModelFilesHelper), "WriteTranslateItemToFile", "Failed for {0}", ex.Message);
            }
        }
    }
}
