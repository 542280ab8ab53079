// Stand-in for the Evritra ID sign-in SDK's responses, which are not rebuilt.
using System;

namespace Evritra.Account.SSO.Response
{
    public enum ResponseStatus
    {
        SUCCESS = 0,
        INVALID_TOKEN = 1002
    }

    public class SSOResponse
    {
        public bool success { get; set; }

        public int status { get; set; }

        public string jsonResponse { get; set; }
    }

    /// <summary>
    /// A token request's answer: the signed-in user, or the address of the sign-in page.
    /// </summary>
    public class TokenResponse : SSOResponse
    {
        public Uri logonURL { get; set; }

        public string uadToken { get; set; }

        public string userId { get; set; }

        public string userName { get; set; }

        public string deviceId { get; set; }
    }
}
