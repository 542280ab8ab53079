// Stand-in for the engine's recognizer, which can't run here: it keeps the account and the
// voice status it is given and counts the audio it receives. An account given while the engine
// runs has the engine authorize again, afterwards, as its other answers come.
using System;
using System.Windows;
using Evritra.Voice.Common;
using Evritra.Voice.VoiceEngine.Data;

namespace Evritra.Voice.VoiceEngine
{
    public class VoiceRecognizeController
    {
        private static readonly object _sLock = new object();
        private static VoiceRecognizeController _instance;
        private static readonly string ClassName = nameof(VoiceRecognizeController);

        public static VoiceRecognizeController Instance
        {
            get
            {
                lock (_sLock)
                {
                    return _instance ?? (_instance = new VoiceRecognizeController());
                }
            }
        }

        public bool IsInited { get; set; }

        public string UserId { get; private set; }

        public string Token { get; private set; }

        public long SampleBytes { get; private set; }

        public bool IsRecognizing { get; private set; }

        public void UpdateEvritraIdStatus(string userId, string token, string deviceId, string appId)
        {
            UserId = userId;
            Token = token;
            Logger.Instance.Info(ClassName, "UpdateEvritraIdStatus", "userId={0}, signedIn={1}, deviceId={2}, appId={3}", userId, !string.IsNullOrEmpty(token), deviceId, appId);
            if (IsInited)
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() => VoiceEngineController.Instance.Authorize(userId)));
            }
        }

        public void SetVoiceStatus(VOICE_STATUS_TYPE type, int value, object param)
        {
            Logger.Instance.Info(ClassName, "SetVoiceStatus", "{0}={1}", type, value);
        }

        public void SendSampleData(byte[] data)
        {
            IsRecognizing = true;
            SampleBytes += data?.Length ?? 0;
        }

        public void StopRecognize()
        {
            IsRecognizing = false;
            Logger.Instance.Info(ClassName, "StopRecognize", "Stopped");
        }
    }
}
