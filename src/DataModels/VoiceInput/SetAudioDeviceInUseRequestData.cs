/*
 * Carries a voice source type and the audio device name chosen for it.
 */
using Evritra.Voice.VoiceSpeechService;

namespace Evritra.Voice.DataModels.VoiceInput
{
    public class SetAudioDeviceInUseRequestData
    {
        public VoiceSourceType InputType { get; set; }

        public string AudioDeviceName { get; set; }
    }
}
