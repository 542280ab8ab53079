using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Evritra.Voice.Common;
using Evritra.Voice.VoiceEngine.Data;
using Evritra.Voice.VoiceSpeechService;
using Evritra.Voice.VoiceViewModel.ViewModel.common;

namespace Evritra.Voice.VoiceViewModel.ViewModel.Transcribe
{
    /// <summary>
    /// The source and target languages a session window offers, from the speech service's
    /// offered languages, and the ones chosen.
    /// </summary>
    public class TranscribeLanguageConfig : VoiceViewModelBase
    {
        private LanguageItem _currentSourceLanguage;
        private LanguageItem _currentTargetLanguage;

        public TranscribeLanguageConfig(ViewType viewType)
        {
            ViewType = viewType;
            SetSupportedLanguageList();
        }

        public ViewType ViewType { get; }

        public ObservableCollection<LanguageItem> SupportedSourceLanguages { get; } = new ObservableCollection<LanguageItem>();

        public ObservableCollection<LanguageItem> SupportedTargetLanguages { get; } = new ObservableCollection<LanguageItem>();

        public LanguageItem CurrentSourceLanguage
        {
            get => _currentSourceLanguage;
            set
            {
                _currentSourceLanguage = value;
                OnPropertyChanged(nameof(CurrentSourceLanguage));
            }
        }

        public LanguageItem CurrentTargetLanguage
        {
            get => _currentTargetLanguage;
            set
            {
                _currentTargetLanguage = value;
                OnPropertyChanged(nameof(CurrentTargetLanguage));
            }
        }

        /// <summary>
        /// Takes the languages the speech service offers now. A chosen language stays chosen
        /// while it is still offered; otherwise the first offered one is chosen.
        /// </summary>
        public void SetSupportedLanguageList()
        {
            var config = SpeechServiceManager.Instance.VoiceToTextConfig;
            CurrentSourceLanguage = Refill(SupportedSourceLanguages, config?.SourceLanguages, CurrentSourceLanguage?.ID);
            CurrentTargetLanguage = Refill(SupportedTargetLanguages, config?.TargetLanguages, CurrentTargetLanguage?.ID);
        }

        /// <summary>
        /// The offered language of that id, or null.
        /// </summary>
        protected static LanguageItem Find(IEnumerable<LanguageItem> languages, string id)
        {
            return languages.FirstOrDefault(l => l.ID == id);
        }

        private static LanguageItem Refill(ObservableCollection<LanguageItem> list, List<LanguageItem> offered, string currentId)
        {
            list.Clear();
            foreach (var language in offered ?? new List<LanguageItem>())
            {
                list.Add(language);
            }
            return Find(list, currentId) ?? list.FirstOrDefault();
        }
    }
}
