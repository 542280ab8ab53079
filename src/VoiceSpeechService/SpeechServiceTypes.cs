using System.Collections.Generic;
using Evritra.Voice.VoiceEngine.Data;

namespace Evritra.Voice.VoiceSpeechService
{
    public enum SpeechServiceStatus
    {
        Stopped,
        Started
    }

    /// <summary>
    /// Where a session's audio comes from: what the machine plays, or the microphone.
    /// </summary>
    public enum VoiceSourceType
    {
        DefaultCommunication,
        DefaultMicrophone
    }

    /// <summary>
    /// The language a session listens to and the one it translates into.
    /// </summary>
    public class LanguageInfo
    {
        public string FromLanguage { get; set; }

        public string ToLanguage { get; set; }
    }

    /// <summary>
    /// The source and target languages the voice-to-text service offers.
    /// </summary>
    public class LanguagesConfigData
    {
        public List<LanguageItem> SourceLanguages { get; set; } = new List<LanguageItem>();

        public List<LanguageItem> TargetLanguages { get; set; } = new List<LanguageItem>();
    }

    /// <summary>
    /// The start request of a subtitle or translation session.
    /// </summary>
    public class SpeechStartRequest
    {
        public VoiceSourceType VoiceSource { get; set; }

        public LanguageInfo Language { get; set; }

        public string AudioFilePath { get; set; }

        public string InputDeviceId { get; set; }

        public string OutputDeviceId { get; set; }
    }
}
