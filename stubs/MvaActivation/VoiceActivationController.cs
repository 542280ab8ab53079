// Stand-in for the wake-on-voice driver, which can't run here: it keeps its state, and raises
// the driver's events when a caller hands them to it.
using System;
using System.Threading.Tasks;
using Evritra.Voice.Common;

namespace MvaActivation.Win32
{
    public class VoiceActivationController
    {
        private static readonly object _sLock = new object();
        private static VoiceActivationController _instance;
        private static readonly string ClassName = nameof(VoiceActivationController);

        public static VoiceActivationController Instance
        {
            get
            {
                lock (_sLock)
                {
                    return _instance ?? (_instance = new VoiceActivationController());
                }
            }
        }

        public bool IsInited { get; private set; }

        public bool IsWovEnabled { get; set; }

        public bool IsActive { get; private set; }

        public bool IsForeground { get; private set; } = true;

        public int HwKeyword { get; private set; } = -1;

        public event Action InitializedEvent;

        public event Action<ActivationEventType, object> ActivationEvent;

        public event Action<ActivationStatus, byte[]> AudioDataEvent;

        /// <summary>
        /// Gives the components it supports of those asked for.
        /// </summary>
        public Task<uint> InitActivation(uint components)
        {
            var supported = components & (uint)(VoiceActivationComponent.WOV | VoiceActivationComponent.HW_KEYWORD);
            IsInited = true;
            Logger.Instance.Info(ClassName, "InitActivation", "asked={0}, supported={1}", components, supported);
            InitializedEvent?.Invoke();
            return Task.FromResult(supported);
        }

        public void UninitActivation()
        {
            IsInited = false;
            IsActive = false;
        }

        public void StartActivation()
        {
            IsActive = IsInited;
        }

        public void StopActivation()
        {
            IsActive = false;
        }

        public void SetForegroundActivation(bool foreground)
        {
            IsForeground = foreground;
        }

        /// <summary>
        /// Capture starts only while the driver is initialized.
        /// </summary>
        public Task<bool> StartCapture(object param)
        {
            return Task.FromResult(IsInited);
        }

        public void OnHwkeywordSelected(int index)
        {
            HwKeyword = index;
            Logger.Instance.Info(ClassName, "OnHwkeywordSelected", "index={0}", index);
        }

        /// <summary>
        /// Raises an event of the driver: an activation event, or audio data.
        /// </summary>
        public void RaiseActivationEvent(ActivationEventType type, object args)
        {
            ActivationEvent?.Invoke(type, args);
        }

        public void RaiseAudioData(ActivationStatus status, byte[] data)
        {
            AudioDataEvent?.Invoke(status, data);
        }
    }
}
