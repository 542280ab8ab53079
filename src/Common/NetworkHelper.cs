using System.Net.NetworkInformation;
using Evritra.Voice.Localization.PresenterDisplay;

namespace Evritra.Voice.Common
{
    public static class NetworkHelper
    {
        /// <summary>
        /// True while the machine has a network connection that is up.
        /// </summary>
        public static bool CheckNet()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        /// <summary>
        /// The localized message shown when there is no network.
        /// </summary>
        public static string GetErrorDesc()
        {
            return StringResources.NetWorkErrorMsg;
        }
    }
}
