// Stand-in for the voice engine and its cloud, which can't run here. It authorizes at start
// and for each account the recognizer is given while it runs, keeps and logs each request,
// answers the start and stop of subtitle, translation and dictation, and delivers what a
// caller hands it as the engine would.
using System;
using System.Collections.Generic;
using System.Windows;
using Evritra.Voice.Common;
using Evritra.Voice.Common.Logging;
using Evritra.Voice.Message;
using Evritra.Voice.VoiceEngine.Data;
using Evritra.Voice.VoiceEngine.Setting;
using Evritra.Voice.VoiceSpeechService;
using Evritra.Voice.VoiceViewModel.EvritraID;

namespace Evritra.Voice.VoiceEngine
{
    public class VoiceEngineController
    {
        private static readonly object _sLock = new object();
        private static VoiceEngineController _instance;
        private static readonly string ClassName = nameof(VoiceEngineController);

        /// <summary>
        /// The voice-to-text languages this engine offers, as source and as target.
        /// </summary>
        private static readonly LanguageItem[] OfferedLanguages =
        {
            new LanguageItem("english", "English"),
            new LanguageItem("chinese", "中文"),
            new LanguageItem("ja-jp", "日本語"),
            new LanguageItem("fr-fr", "Français"),
            new LanguageItem("de-de", "Deutsch")
        };

        private readonly List<ClientMessage> _requests = new List<ClientMessage>();

        public static VoiceEngineController Instance
        {
            get
            {
                lock (_sLock)
                {
                    return _instance ?? (_instance = new VoiceEngineController());
                }
            }
        }

        public event EventHandler<EngineEventArgs> EngineEvent;

        public bool IsStarted { get; private set; }

        /// <summary>
        /// The requests handed to the engine, oldest first.
        /// </summary>
        public List<ClientMessage> Requests
        {
            get
            {
                lock (_requests)
                {
                    return new List<ClientMessage>(_requests);
                }
            }
        }

        /// <summary>
        /// Starts the engine and authorizes the voice service for the signed-in account (if any),
        /// with a token of the engine's own making and the languages it offers.
        /// </summary>
        public void Initial(string language, string endpoint, uint components, string serverType, LogLevel logLevel, string logPath, EvritraIDData userData)
        {
            Logger.Instance.Info(ClassName, "Initial", "language={0}, endpoint={1}, components={2}, serverType={3}, logLevel={4}, logPath={5}, user={6}",
                language, endpoint, components, serverType, logLevel, logPath, userData?.UserID);
            IsStarted = true;
            VoiceRecognizeController.Instance.IsInited = true;
            Authorize(userData?.UserID);
        }

        /// <summary>
        /// Authorizes the voice service for this account (or none) with a new token and the
        /// offered languages.
        /// </summary>
        public void Authorize(string userId)
        {
            VoicePropertyManager.Instance.UpdateVsiProperty(
                "vsi-" + Guid.NewGuid().ToString("N"),
                userId,
                new LanguagesConfigData()
                {
                    SourceLanguages = new List<LanguageItem>(OfferedLanguages),
                    TargetLanguages = new List<LanguageItem>(OfferedLanguages)
                });
        }

        public void UnInitial()
        {
            IsStarted = false;
            VoiceRecognizeController.Instance.IsInited = false;
            Logger.Instance.Info(ClassName, "UnInitial", "Engine stopped");
        }

        /// <summary>
        /// Keeps the request; a start or stop of subtitle, translation or dictation is answered
        /// with its started or stopped message, queued to the application's dispatcher.
        /// </summary>
        public void HandleClientMessageV2(ClientMessage message, MessageCallback callback)
        {
            lock (_requests)
            {
                _requests.Add(message);
            }
            Logger.Instance.Info(ClassName, "HandleClientMessageV2", "msg={0}, command={1}, content={2}",
                message.Msg, message.Command, message.Content?.Name);

            switch (message.Msg)
            {
                case Constants.MessageType_Subtitle:
                case Constants.MessageType_Translation:
                case Constants.MessageType_VoiceInput:
                    string answer = message.Command == Constants.SpeechCommand_Start ? Constants.SpeechCommand_Started
                        : message.Command == Constants.SpeechCommand_Stop ? Constants.SpeechCommand_Stopped : null;
                    if (answer != null)
                    {
                        var reply = new ServiceMessage() { Msg = message.Msg, Command = answer };
                        Application.Current.Dispatcher.BeginInvoke(new Action(() => DeliverMessage(reply)));
                    }
                    break;
            }
        }

        /// <summary>
        /// Raises EngineEvent with a ServiceMessage or an older JSON string, as the engine does
        /// when it has something to say.
        /// </summary>
        public void DeliverMessage(object message, MessageCallback callback = null)
        {
            EngineEvent?.Invoke(this, new EngineEventArgs()
            {
                Type = EngineEventType.Message,
                Args = message,
                Callback = callback
            });
        }
    }
}
