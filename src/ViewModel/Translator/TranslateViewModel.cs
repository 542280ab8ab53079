/*
 * Runs the translator window's session: starting asks the speech service to translate between the
 * chosen languages, and the service's translation events then move the user-visible state to
 * Started or back to Ready. Language capability changes refill the offered languages.
 */
using System;
using Evritra.Voice.Common;
using Evritra.Voice.VoiceSpeechService;
using Evritra.Voice.VoiceViewModel.ViewModel.Transcribe;

namespace Evritra.Voice.VoiceViewModel.ViewModel.Translator
{
    /// <summary>
    /// The translator window, a session over the speech service's translation.
    /// </summary>
    public class TranslateViewModel : TranscribeDataParserBase
    {
        private static readonly string ClassName = nameof(TranslateViewModel);

        public TranslateViewModel()
        {
            _ownerViewType = ViewType.Translator;
            // Through these handlers the singleton service keeps a reference to this instance, so
            // it stays reachable until they are removed.
            SpeechServiceManager.Instance.SpeechTranslationEvent -= OnSpeechTranslationEvent;
            SpeechServiceManager.Instance.SpeechTranslationEvent += OnSpeechTranslationEvent;
            SpeechServiceManager.Instance.LanguageCapabilityChanged -= OnLanguageCapabilityChanged;
            SpeechServiceManager.Instance.LanguageCapabilityChanged += OnLanguageCapabilityChanged;
        }

        /// <summary>
        /// Starts translating at once, from the chosen source into the chosen target language.
        /// </summary>
        public async void StartTranslateAuto()
        {
            try
            {
                // Begining shows at once; Started comes only from the service's TranslationStart
                // event, not from this call's result.
                EngineStateForUser = SpeechEngineStateEnum.Begining;
                if (!await SpeechServiceManager.Instance.StartTranslation(new LanguageInfo()
                {
                    FromLanguage = ConfigInstance.CurrentSourceLanguage?.ID,
                    ToLanguage = ConfigInstance.CurrentTargetLanguage?.ID
                }))
                {
                    // On a false result the state goes back to Ready here, since this method sets
                    // nothing else.
                    EngineStateForUser = SpeechEngineStateEnum.Ready;
                }
            }
            catch (Exception ex)
            {
                // In this async void method an exception is only logged; the state stays where it
                // was, possibly Begining.
                Logger.Instance.Error(ClassName, "StartTranslateAuto", "Exception:{0}", ex.Message);
            }
        }

        /// <summary>
        /// Stops a translation that has started.
        /// </summary>
        public override async void StopPrivate()
        {
            try
            {
                // Only from Started: a stop during Begining, Stopping or Ready does nothing.
                if (EngineStateForUser == SpeechEngineStateEnum.Started)
                {
                    // Stopping stays until the service's TranslationStop event sets Ready.
                    EngineStateForUser = SpeechEngineStateEnum.Stopping;
                    await SpeechServiceManager.Instance.StopTranslation();
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ClassName, "StopPrivate", "Exception:{0}", ex.Message);
            }
        }

        private void OnLanguageCapabilityChanged(object sender, LanguagesConfigData e)
        {
            ConfigInstance.SetSupportedLanguageList();
        }

        private void OnSpeechTranslationEvent(object sender, ServiceTranslationEventArgs e)
        {
            switch (e.Type)
            {
                case SpeechServiceEventType.TranslationStart:
                    // A non-empty error code on the start event means the start failed, so the
                    // state returns to Ready.
                    EngineStateForUser = string.IsNullOrEmpty(e.ErrorCode) ? SpeechEngineStateEnum.Started : SpeechEngineStateEnum.Ready;
                    break;
                case SpeechServiceEventType.TranslationStop:
                    EngineStateForUser = SpeechEngineStateEnum.Ready;
                    break;
            }
        }
    }
}
