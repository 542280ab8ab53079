using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Evritra.Voice.Message
{
    public static class MessageParser
    {
        /// <summary>
        /// Reads a message from its JSON text, turning the content back into its ContentType.
        /// False when the text is not such a message.
        /// </summary>
        public static bool ParseStringToMessage<T>(string text, out T message) where T : class
        {
            message = null;
            try
            {
                message = JsonConvert.DeserializeObject<T>(text);
                var content = (message as ServiceMessage)?.Content ?? (message as ClientMessage)?.Content;
                if (content?.Content is JToken token && content.ContentType != null)
                {
                    content.Content = token.ToObject(content.ContentType);
                }
                return message != null;
            }
            catch (Exception)
            {
                message = null;
                return false;
            }
        }
    }
}
