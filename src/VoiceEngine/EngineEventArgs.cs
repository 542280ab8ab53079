using System;
using Evritra.Voice.Message;

namespace Evritra.Voice.VoiceEngine
{
    public enum EngineEventType
    {
        Message
    }

    /// <summary>
    /// What the engine says: a ServiceMessage or an older JSON string in Args, and the callback
    /// that answers it.
    /// </summary>
    public class EngineEventArgs : EventArgs
    {
        public EngineEventType Type { get; set; }

        public object Args { get; set; }

        public MessageCallback Callback { get; set; }
    }
}
