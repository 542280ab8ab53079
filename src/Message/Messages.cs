using System;

namespace Evritra.Voice.Message
{
    /// <summary>
    /// A request the client sends to the engine or the Windows service.
    /// </summary>
    public class ClientMessage
    {
        public string Msg { get; set; }

        public string Command { get; set; }

        public ContentData Content { get; set; }
    }

    /// <summary>
    /// A message the engine or the Windows service sends to the client.
    /// </summary>
    public class ServiceMessage
    {
        public string Msg { get; set; }

        public string Command { get; set; }

        public ContentData Content { get; set; }
    }

    /// <summary>
    /// The payload of a message: a named value and its type. UnSerializable marks a value that
    /// is passed as is rather than as JSON.
    /// </summary>
    public class ContentData
    {
        public string Name { get; set; }

        public object Content { get; set; }

        public Type ContentType { get; set; }

        public bool UnSerializable { get; set; }
    }

    public enum MsgFinishReason
    {
        MsgFinish_OK,
        MsgFinish_Failed
    }

    /// <summary>
    /// Answers a message: how it ended and the reply text.
    /// </summary>
    public delegate void MessageCallback(MsgFinishReason reason, string response);
}
