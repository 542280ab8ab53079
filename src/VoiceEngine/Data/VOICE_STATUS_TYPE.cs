namespace Evritra.Voice.VoiceEngine.Data
{
    /// <summary>
    /// The voice statuses the client reports to the recognizer.
    /// </summary>
    public enum VOICE_STATUS_TYPE
    {
        VOICE_ACTIVE_FIELD_FAR
    }
}
