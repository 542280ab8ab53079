using Evritra.Voice.Common;

namespace Evritra.Voice.VoiceViewModel.ViewModel.Transcribe
{
    /// <summary>
    /// The subtitle window's languages, saved under the subtitle config category, and the path
    /// (without extension) of the current session's files.
    /// </summary>
    public class SubtitleConfigLocal : TranscribeLanguageConfig
    {
        private const string SourceLanguageKey = "Subtitle_SourceLanguage";
        private const string TargetLanguageKey = "Subtitle_TargetLanguage";

        public SubtitleConfigLocal(ViewType viewType) : base(viewType)
        {
        }

        public string SavePath { get; set; }

        /// <summary>
        /// Chooses the saved languages that are offered; the others stay as they are.
        /// </summary>
        public void LoadSetting()
        {
            var category = ConfigCategory.subtitle.ToString();
            CurrentSourceLanguage = Find(SupportedSourceLanguages, ClientConfigManager.Instance.Read(category, SourceLanguageKey)) ?? CurrentSourceLanguage;
            CurrentTargetLanguage = Find(SupportedTargetLanguages, ClientConfigManager.Instance.Read(category, TargetLanguageKey)) ?? CurrentTargetLanguage;
        }

        public void SaveSetting()
        {
            var category = ConfigCategory.subtitle.ToString();
            ClientConfigManager.Instance.Write(category, SourceLanguageKey, CurrentSourceLanguage?.ID);
            ClientConfigManager.Instance.Write(category, TargetLanguageKey, CurrentTargetLanguage?.ID);
        }
    }
}
