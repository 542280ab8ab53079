// Stand-in for the channel to the client's Windows service, which can't run here: it keeps
// what it sends and answers each message through its callback with the request it carried.
using System.Collections.Generic;
using Evritra.Voice.Message;
using Newtonsoft.Json.Linq;

namespace Evritra.Voice.Common
{
    public enum ChannelState
    {
        Disconnected,
        Connected
    }

    public class ChannelClient
    {
        private static readonly object _sLock = new object();
        private static ChannelClient _instance;

        private readonly List<string> _sent = new List<string>();

        public static ChannelClient Instance
        {
            get
            {
                lock (_sLock)
                {
                    return _instance ?? (_instance = new ChannelClient());
                }
            }
        }

        public ChannelState State { get; set; } = ChannelState.Connected;

        public List<string> SentMessages
        {
            get
            {
                lock (_sent)
                {
                    return new List<string>(_sent);
                }
            }
        }

        /// <summary>
        /// Keeps the message and answers with the request that its content carries.
        /// </summary>
        public bool SendMessage(string message, MessageCallback callback)
        {
            if (State != ChannelState.Connected)
            {
                return false;
            }
            lock (_sent)
            {
                _sent.Add(message);
            }
            Logger.Instance.Info(nameof(ChannelClient), "SendMessage", message);
            var reply = (JObject.Parse(message)["Content"] as JObject)?["Content"]?.ToString() ?? message;
            callback?.Invoke(MsgFinishReason.MsgFinish_OK, reply);
            return true;
        }
    }
}
