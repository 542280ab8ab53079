using System.Globalization;
using Evritra.Voice.Localization.PresenterDisplay;

namespace Evritra.Voice.Common
{
    /// <summary>
    /// The culture the client shows its texts in: the system's UI culture until set-up chooses
    /// one.
    /// </summary>
    public static class CultureInfoManager
    {
        private static CultureInfo _clientCulture;

        public static CultureInfo CurrentUICulture => _clientCulture ?? CultureInfo.CurrentUICulture;

        /// <summary>
        /// Sets the client culture, which the localized strings then follow.
        /// </summary>
        public static void SetClientCulture(CultureInfo culture)
        {
            _clientCulture = culture;
            StringResources.Culture = culture;
            Logger.Instance.Info(nameof(CultureInfoManager), "SetClientCulture", "culture={0}", culture?.Name);
        }
    }
}
