namespace Evritra.Voice.DataModels
{
    /// <summary>
    /// The context the cognition service works in.
    /// </summary>
    public class CognitionContext
    {
        public UserExperiencePlanSettings UserExperiencePlanSettings { get; set; }
    }

    public class UserExperiencePlanSettings
    {
        public bool Transcripts { get; set; }
    }

    /// <summary>
    /// The engine's status; ErrorCode is 0 when it is working.
    /// </summary>
    public class CognitionStatusContent
    {
        public string Status { get; set; }

        public int ErrorCode { get; set; }
    }

    public class CustomContext
    {
        public string Name { get; set; }

        public string Context { get; set; }
    }

    /// <summary>
    /// A custom command as the engine knows it: its id and the phrases that invoke it.
    /// </summary>
    public class VSIShortcutsData
    {
        public string Id { get; set; }

        public string[] InvocationName { get; set; }
    }

    /// <summary>
    /// What the Windows service answers when the client registers with it.
    /// </summary>
    public class RegisterResultData
    {
        public LVAWinServiceConfigInfoData LVAWinServiceConfigInfoData { get; set; }
    }

    public class LVAWinServiceConfigInfoData
    {
        public string HWHotKeyName { get; set; }
    }

    public enum ChannelDisconnectEventType
    {
        ServiceStopped,
        ConnectionLost
    }
}
