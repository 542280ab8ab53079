// Stand-in for the Windows notifications of system property changes (the microphone's state).
using System;

namespace Evritra.Voice.Common
{
    public static class SystemPropertyChangedRiser
    {
        /// <summary>
        /// A system property changed: its name and its new value.
        /// </summary>
        public static event Action<string, int> SystemPropertyChangedEvent;

        internal static void Raise(string name, int value)
        {
            SystemPropertyChangedEvent?.Invoke(name, value);
        }
    }

    public class SystemPropertyChangedNotifierManager
    {
        public static SystemPropertyChangedNotifierManager Instance { get; } = new SystemPropertyChangedNotifierManager();

        public void Initial()
        {
            Logger.Instance.Info(nameof(SystemPropertyChangedNotifierManager), "Initial", "Listening");
        }

        public void RegisterAudio()
        {
            Logger.Instance.Info(nameof(SystemPropertyChangedNotifierManager), "RegisterAudio", "Audio registered");
        }

        public void UnInitial()
        {
            Logger.Instance.Info(nameof(SystemPropertyChangedNotifierManager), "UnInitial", "Stopped");
        }
    }
}
