using System;
using System.Windows.Threading;
using Evritra.Voice.ActionEngine.Applications;
using Evritra.Voice.Common;
using Evritra.Voice.Common.MediaCard;
using Evritra.Voice.Message;
using Newtonsoft.Json.Linq;

namespace Evritra.Voice.VoiceClientModule
{
    /// <summary>
    /// Serves the engine's operations for the client modules: the translator and voice-input
    /// windows and the media cards. Their events are raised on the UI dispatcher.
    /// </summary>
    public class VoiceClientModuleController
    {
        private static readonly object _sLock = new object();
        private static VoiceClientModuleController _instance;
        private static readonly string ClassName = nameof(VoiceClientModuleController);

        private Dispatcher _dispatcher;

        public static VoiceClientModuleController Instance
        {
            get
            {
                lock (_sLock)
                {
                    return _instance ?? (_instance = new VoiceClientModuleController());
                }
            }
        }

        /// <summary>
        /// The translator window is to open (true) or close (false).
        /// </summary>
        public event EventHandler<bool> TranslationEvent;

        /// <summary>
        /// The voice-input window is to open (true) or close (false).
        /// </summary>
        public event EventHandler<bool> DictationEvent;

        public event EventHandler<MediaCardModuleEventArgs> MediaCardModuleEvent;

        public void Initial(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
            Logger.Instance.Info(ClassName, "Initial", "Done");
        }

        public void UnInitial()
        {
            _dispatcher = null;
            Logger.Instance.Info(ClassName, "UnInitial", "Done");
        }

        /// <summary>
        /// Serves an operation (the older JSON message) of the translation, voiceinput or
        /// mediacard service: "action" is "open" or "close" for the windows, "content" the media
        /// card. False, with a response saying why, for another service or action.
        /// </summary>
        public bool ProcessOperation(string service, string message, MessageCallback callback, out string response)
        {
            var request = JObject.Parse(message);
            string action = request["action"]?.ToString();
            Action raise;
            switch (service?.ToLower())
            {
                case "translation" when action == "open" || action == "close":
                    raise = () => TranslationEvent?.Invoke(this, action == "open");
                    break;
                case "voiceinput" when action == "open" || action == "close":
                    raise = () => DictationEvent?.Invoke(this, action == "open");
                    break;
                case "mediacard":
                    var card = new MediaCardModuleEventArgs() { Service = service, Content = request["content"]?.ToString() };
                    raise = () => MediaCardModuleEvent?.Invoke(this, card);
                    break;
                default:
                    response = $"The client modules do not serve {service} {action}";
                    Logger.Instance.Warn(ClassName, "ProcessOperation", response);
                    return false;
            }

            if (_dispatcher != null)
            {
                _dispatcher.Invoke(raise);
            }
            else
            {
                raise();
            }
            response = MessageAssembler.ResponseStatus(MessageAssembler.ServiceNameToType(service), request["command"]?.ToString(), 0, "ProcessOperation", "");
            callback?.Invoke(MsgFinishReason.MsgFinish_OK, response);
            return true;
        }

        /// <summary>
        /// Hands the application to Windows' uninstaller.
        /// </summary>
        public void UninstallApp(UninstallAppItem item)
        {
            AppUninstaller.Uninstall(item);
        }
    }
}
