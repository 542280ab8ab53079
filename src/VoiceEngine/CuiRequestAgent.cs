using Evritra.Voice.Common;

namespace Evritra.Voice.VoiceEngine
{
    /// <summary>
    /// What requests to the CUI cloud carry: the endpoint, the language, the server type and the
    /// VSI token.
    /// </summary>
    public static class CuiRequestAgent
    {
        public static string Endpoint { get; private set; }

        public static string Language { get; private set; }

        public static string ServerType { get; private set; }

        public static string CuiToken { get; set; }

        public static void SetLanguage(string endpoint, string language, string serverType)
        {
            Endpoint = endpoint;
            Language = language;
            ServerType = serverType;
            Logger.Instance.Info(nameof(CuiRequestAgent), "SetLanguage", "endpoint={0}, language={1}, serverType={2}", endpoint, language, serverType);
        }
    }
}
