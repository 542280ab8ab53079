/*
 * Audio device record; SettingViewModel sets Name to the device id too.
 */
namespace Evritra.Voice.VoiceViewModel.Model
{
    public class SoundDevice
    {
        public string DeviceID { get; set; }

        public string Name { get; set; }
    }
}
