/*
 * Bridges the client and the speech service. The start and stop methods wrap a request in a
 * ClientMessage and hand it to the SendMessageToServiceEvent subscriber. The Process methods map
 * an engine message's command to typed event args and raise them again. Only the translation
 * session's state is tracked here, and it is updated from the engine's replies, not from the start
 * and stop calls. A subscriber must be attached before any start; otherwise the request is logged
 * and the start reports false.
 */
using System;
using System.Threading.Tasks;
using Evritra.Voice.Common;
using Evritra.Voice.Message;

namespace Evritra.Voice.VoiceSpeechService
{
    /// <summary>
    /// Starts and stops the subtitle and translation sessions of the speech service, through
    /// SendMessageToServiceEvent, and turns the engine's subtitle, translation and voice-input
    /// messages into events.
    /// </summary>
    public class SpeechServiceManager
    {
        private static readonly object _sLock = new object();
        private static SpeechServiceManager _instance;
        private static readonly string ClassName = nameof(SpeechServiceManager);

        public static SpeechServiceManager Instance
        {
            get
            {
                lock (_sLock)
                {
                    return _instance ?? (_instance = new SpeechServiceManager());
                }
            }
        }

        public SpeechServiceStatus TranslationStatus { get; private set; }

        /// <summary>
        /// The languages the voice-to-text service offers; null until the engine has said.
        /// </summary>
        public LanguagesConfigData VoiceToTextConfig { get; private set; }

        public event EventHandler<ClientMessage> SendMessageToServiceEvent;

        public event EventHandler<ServiceSubtitleEventArgs> SpeechSubtitleEvent;

        public event EventHandler<ServiceTranslationEventArgs> SpeechTranslationEvent;

        public event EventHandler<ServiceVoiceinputEventArgs> SpeechVoiceinputEvent;

        public event EventHandler<LanguagesConfigData> LanguageCapabilityChanged;

        public void Initial()
        {
            // Initial and UnInitial both reset the status to Stopped, so a new run begins from a
            // known state even if no stopped reply arrived.
            TranslationStatus = SpeechServiceStatus.Stopped;
            Logger.Instance.Info(ClassName, "Initial", "Done");
        }

        public void UnInitial()
        {
            TranslationStatus = SpeechServiceStatus.Stopped;
            Logger.Instance.Info(ClassName, "UnInitial", "Done");
        }

        public void UpdateVoiceToTextConfig(LanguagesConfigData config)
        {
            // Keeps the config for readers that come later, then notifies current subscribers; a
            // null config is stored and passed on unchanged.
            VoiceToTextConfig = config;
            LanguageCapabilityChanged?.Invoke(this, config);
        }

        public Task<bool> StartSubtitle(VoiceSourceType voiceSource, LanguageInfo language, string audioFilePath, string inputDeviceId, string outputDeviceId)
        {
            // The task is already complete. Its value only says whether a subscriber took the
            // message, not whether the session started; the started reply arrives later through
            // ProcessSubtitleMessage.
            return Task.FromResult(Send(Constants.MessageType_Subtitle, Constants.SpeechCommand_Start, new SpeechStartRequest()
            {
                VoiceSource = voiceSource,
                Language = language,
                AudioFilePath = audioFilePath,
                InputDeviceId = inputDeviceId,
                OutputDeviceId = outputDeviceId
            }));
        }

        public Task StopSubtitle()
        {
            // A stop carries no content, so the message's Content is null, and the task completes
            // whether or not anyone received it.
            Send(Constants.MessageType_Subtitle, Constants.SpeechCommand_Stop, null);
            return Task.CompletedTask;
        }

        public Task<bool> StartTranslation(LanguageInfo language)
        {
            // Translation always listens to the default microphone; the device ids and audio path
            // stay null.
            return Task.FromResult(Send(Constants.MessageType_Translation, Constants.SpeechCommand_Start, new SpeechStartRequest()
            {
                VoiceSource = VoiceSourceType.DefaultMicrophone,
                Language = language
            }));
        }

        public Task StopTranslation()
        {
            Send(Constants.MessageType_Translation, Constants.SpeechCommand_Stop, null);
            return Task.CompletedTask;
        }

        public void ProcessSubtitleMessage(ServiceMessage message, MessageCallback callback)
        {
            var args = ToEventArgs<ServiceSubtitleEventArgs>(message,
                SpeechServiceEventType.SubtitleStart, SpeechServiceEventType.SubtitleStop, SpeechServiceEventType.SubtitleData);
            if (args != null)
            {
                SpeechSubtitleEvent?.Invoke(this, args);
            }
        }

        public void ProcessTranslationMessage(ServiceMessage message, MessageCallback callback)
        {
            var args = ToEventArgs<ServiceTranslationEventArgs>(message,
                SpeechServiceEventType.TranslationStart, SpeechServiceEventType.TranslationStop, SpeechServiceEventType.TranslationData);
            if (args == null)
            {
                return;
            }
            // Status becomes Started only for a start reply without an error code. A start that
            // carries an error leaves the status as it was, for example Stopped. The event is
            // raised in both cases.
            if (args.Type == SpeechServiceEventType.TranslationStart && string.IsNullOrEmpty(args.ErrorCode))
            {
                TranslationStatus = SpeechServiceStatus.Started;
            }
            else if (args.Type == SpeechServiceEventType.TranslationStop)
            {
                TranslationStatus = SpeechServiceStatus.Stopped;
            }
            SpeechTranslationEvent?.Invoke(this, args);
        }

        public void ProcessVoiceinputMessage(ServiceMessage message, MessageCallback callback)
        {
            var args = ToEventArgs<ServiceVoiceinputEventArgs>(message,
                SpeechServiceEventType.DictateStart, SpeechServiceEventType.DictateStop, SpeechServiceEventType.DictateData);
            if (args != null)
            {
                SpeechVoiceinputEvent?.Invoke(this, args);
            }
        }

        private bool Send(string msg, string command, SpeechStartRequest request)
        {
            // Copying the delegate first means a subscriber detaching between the check and the
            // call cannot cause a NullReferenceException.
            var handler = SendMessageToServiceEvent;
            if (handler == null)
            {
                Logger.Instance.Error(ClassName, "Send", "No service to send {0} {1} to", msg, command);
                return false;
            }
            // The request travels as ContentData whose Name repeats the command and whose
            // ContentType records the payload type for the receiver.
            handler(this, new ClientMessage()
            {
                Msg = msg,
                Command = command,
                Content = request == null ? null : new ContentData()
                {
                    Name = command,
                    Content = request,
                    ContentType = typeof(SpeechStartRequest)
                }
            });
            return true;
        }

        /// <summary>
        /// The event args of an engine message: its command gives the type (started, stopped,
        /// data, or alarm for TrialFinished), its content the error and sentence fields. Null for
        /// a command the service does not know.
        /// </summary>
        private static T ToEventArgs<T>(ServiceMessage message, SpeechServiceEventType start, SpeechServiceEventType stop, SpeechServiceEventType data)
            where T : SpeechServiceEventArgs, new()
        {
            SpeechServiceEventType type;
            // A null message reaches default through the null-conditional, so it is logged and
            // gives null, and message.Content below is never read on null.
            switch (message?.Command)
            {
                case Constants.SpeechCommand_Started:
                    type = start;
                    break;
                case Constants.SpeechCommand_Stopped:
                    type = stop;
                    break;
                case Constants.SpeechCommand_Data:
                    type = data;
                    break;
                // An alarm becomes TrialFinished for every service, whatever start, stop and data
                // types were passed in.
                case Constants.SpeechCommand_Alarm:
                    type = SpeechServiceEventType.TrialFinished;
                    break;
                default:
                    Logger.Instance.Warn(ClassName, "ToEventArgs", "Unknown command {0}", message?.Command);
                    return null;
            }
            // The payload is used when it already is the wanted args type. Otherwise, for example
            // with missing content, a new T with default fields is used, so a data event may carry
            // no sentence.
            var args = message.Content?.Content as T ?? new T();
            // This overwrites any Type the payload carried, so the command alone decides the type.
            args.Type = type;
            return args;
        }
    }
}
