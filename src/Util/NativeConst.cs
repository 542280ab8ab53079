namespace Evritra.Voice.VoiceViewModel.Util
{
    /// <summary>
    /// The monitor's display states that Windows reports.
    /// </summary>
    public static class NativeConst
    {
        public const uint VA_DISPLAY_STATE_OFF = 0;
        public const uint VA_DISPLAY_STATE_ON = 1;
        public const uint VA_DISPLAY_STATE_DIMMED = 2;
    }
}
