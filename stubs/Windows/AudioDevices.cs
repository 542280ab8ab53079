// Stand-in for Windows' audio devices: the microphone's mute state and the default input and
// output devices, none until they are set; setting one raises the change as Windows would.
using System;

namespace Evritra.Voice.Common
{
    public static class AudioDevices
    {
        private static bool _microphoneOn = true;

        public static string DefaultInputDevice { get; private set; }

        public static string DefaultOutputDevice { get; private set; }

        /// <summary>
        /// A default device changed: true for the input device, and the new device's id.
        /// </summary>
        public static event Action<bool, string> DefaultDeviceChanged;

        public static bool GetMicrophoneOn()
        {
            return _microphoneOn;
        }

        public static void SetMicrophoneOn(bool on)
        {
            _microphoneOn = on;
            SystemPropertyChangedRiser.Raise("microphone", on ? 1 : 0);
        }

        public static void SetDefaultDevice(bool isInput, string deviceId)
        {
            if (isInput)
            {
                DefaultInputDevice = deviceId;
            }
            else
            {
                DefaultOutputDevice = deviceId;
            }
            DefaultDeviceChanged?.Invoke(isInput, deviceId);
        }
    }
}
