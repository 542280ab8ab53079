using System;

namespace Evritra.Voice.Common
{
    /// <summary>
    /// What the speech service reports of a subtitle, translation or voice-input session: a start,
    /// a stop, an alarm, or a recognized sentence (its id, the sequence number of this version of
    /// it, the source and target texts and whether it is finished).
    /// </summary>
    public abstract class SpeechServiceEventArgs : EventArgs
    {
        public SpeechServiceEventType Type { get; set; }

        public string ErrorCode { get; set; }

        public string ErrorMsg { get; set; }

        public string SentenceId { get; set; }

        public string SequenceID { get; set; }

        public string SourceText { get; set; }

        public string TargetText { get; set; }

        public long CurrentOffset { get; set; }

        public long CurrentTime { get; set; }

        public bool IsEnd { get; set; }
    }

    public class ServiceSubtitleEventArgs : SpeechServiceEventArgs
    {
    }

    public class ServiceTranslationEventArgs : SpeechServiceEventArgs
    {
    }

    public class ServiceVoiceinputEventArgs : SpeechServiceEventArgs
    {
    }
}
