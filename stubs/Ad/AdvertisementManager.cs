// Stand-in for the ad service, which is not rebuilt: it keeps the VSI token it is signed on
// with, and counts as connected while it has one.
using Evritra.Voice.Ad.SSO;
using Evritra.Voice.Common;

namespace Evritra.Voice.Ad
{
    public class AdvertisementManager
    {
        public static AdvertisementManager Instance { get; } = new AdvertisementManager();

        private readonly AdSignOn _signOn = new AdSignOn();

        public void Initial(string authToken, string endpoint, string serverType)
        {
            Logger.Instance.Info(nameof(AdvertisementManager), "Initial", "endpoint={0}, serverType={1}", endpoint, serverType);
            _signOn.Token = authToken;
        }

        public void RefreshToken(string authToken)
        {
            _signOn.Token = authToken;
        }

        public bool IsAdServiceStayConnected()
        {
            return _signOn.IsSignedOn;
        }
    }
}
