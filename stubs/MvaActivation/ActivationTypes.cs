// Stand-in for the wake-on-voice driver's MvaActivation.Win32 types, which can't be had here.
namespace MvaActivation.Win32
{
    public enum ActivationEventType
    {
        VoiceSessionRequest,
        VoiceSessionRequestCustomized,
        VoiceSettingUpdated,
        StateChanged,
        SetActivation,
        SetHwKeyword
    }

    public enum ActivationStatus
    {
        Inactive,
        Active
    }

    /// <summary>
    /// The component bits of the wake-on-voice driver.
    /// </summary>
    [System.Flags]
    public enum VoiceActivationComponent : uint
    {
        WOV = 0x40,
        HW_KEYWORD = 0x800
    }
}
