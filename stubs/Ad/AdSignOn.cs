// Stand-in for the ad service's sign-on, which is not rebuilt: the token the ad service is
// signed on with.
namespace Evritra.Voice.Ad.SSO
{
    public class AdSignOn
    {
        public string Token { get; set; }

        public bool IsSignedOn => !string.IsNullOrEmpty(Token);
    }
}
