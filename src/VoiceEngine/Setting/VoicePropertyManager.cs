/*
 * Holds the engine's latest VSI authorization and voice-to-text languages in a lazily created
 * singleton. UpdateVsiProperty replaces the token, account and config together, then raises
 * VsiPropertyChange with null args. Subscribers therefore read the new values from the properties
 * rather than from the event.
 */
using System;
using System.Collections.Generic;
using Evritra.Voice.Common;
using Evritra.Voice.VoiceEngine.Data;
using Evritra.Voice.VoiceSpeechService;

namespace Evritra.Voice.VoiceEngine.Setting
{
    /// <summary>
    /// The engine's VSI authorization (token and account) and the languages the product and its
    /// voice-to-text service offer.
    /// </summary>
    public class VoicePropertyManager
    {
        private static readonly object _sLock = new object();
        private static VoicePropertyManager _instance;

        public static VoicePropertyManager Instance
        {
            get
            {
                // The lock lets only one instance be created when several threads ask at the same
                // time.
                lock (_sLock)
                {
                    return _instance ?? (_instance = new VoicePropertyManager());
                }
            }
        }

        public string AuthToken { get; private set; }

        public string EvritraID { get; private set; }

        public LanguagesConfigData VoiceToTextConfig { get; private set; }

        public List<LanguageItem> ProductLanguages { get; } = new List<LanguageItem>();

        /// <summary>
        /// Raised after the engine has updated the VSI properties.
        /// </summary>
        public event EventHandler<object> VsiPropertyChange;

        public void UpdateVsiProperty(string authToken, string evritraID, LanguagesConfigData voiceToTextConfig)
        {
            AuthToken = authToken;
            EvritraID = evritraID;
            VoiceToTextConfig = voiceToTextConfig;
            // This logs only whether a token is present, not the token itself.
            Logger.Instance.Info(nameof(VoicePropertyManager), "UpdateVsiProperty", "authorized={0}, evritraID={1}", !string.IsNullOrEmpty(authToken), evritraID);
            VsiPropertyChange?.Invoke(this, null);
        }
    }
}
