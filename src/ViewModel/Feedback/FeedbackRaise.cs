using System.Timers;
using Evritra.Voice.Common;
using Evritra.Voice.DataModels.UI;
using Evritra.Voice.Localization.PresenterDisplay;

namespace Evritra.Voice.VoiceViewModel.ViewModel.Feedback
{
    public enum TranslateMode
    {
        Translator,
        Subtitle
    }

    /// <summary>
    /// Asks the user for feedback once a translation or subtitle session has run long enough.
    /// </summary>
    public class FeedbackRaise
    {
        /// <summary>
        /// How long a session runs before the feedback prompt: ten minutes.
        /// </summary>
        public const double PromptAfterMilliseconds = 10 * 60 * 1000;

        public static FeedbackRaise Instance { get; } = new FeedbackRaise();

        private Timer _timer;

        public void StartTimer(TranslateMode mode)
        {
            ResetTimer();
            var timer = new Timer(PromptAfterMilliseconds) { AutoReset = false };
            timer.Elapsed += (s, e) =>
            {
                Logger.Instance.Info(nameof(FeedbackRaise), "StartTimer", "Asking for feedback on {0}", mode);
                ViewModelManager.Instance.ShowMessageDialogEvent?.Invoke(new ChangeViewEventArgs()
                {
                    ToView = ViewType.RatingPrompt,
                    Data = mode,
                    MainMessage = StringResources.Feedback_Prompt
                });
            };
            _timer = timer;
            timer.Start();
        }

        public void ResetTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }
}
