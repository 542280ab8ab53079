using Evritra.Voice.VoiceViewModel.ViewModel.common;

namespace Evritra.Voice.VoiceViewModel.Model.Translator
{
    /// <summary>
    /// One version of a recognized sentence: its id and sequence number, the source text and its
    /// translation. The texts raise change notifications, since the views bind the displayed
    /// item.
    /// </summary>
    public class TranslateItem : VoiceViewModelBase
    {
        private string _sourceText;
        private string _targetText;

        public string SentenceId { get; set; }

        public int SequenceID { get; set; }

        public string SourceText
        {
            get => _sourceText;
            set
            {
                _sourceText = value;
                OnPropertyChanged(nameof(SourceText));
            }
        }

        public string TargetText
        {
            get => _targetText;
            set
            {
                _targetText = value;
                OnPropertyChanged(nameof(TargetText));
            }
        }

        public long CurrentOffset { get; set; }

        public long CurrentTime { get; set; }

        /// <summary>
        /// A new item holds no sentence yet, so it counts as completed: the first sentence of a
        /// session is not held back behind it.
        /// </summary>
        public bool IsCompleted { get; set; } = true;
    }
}
