// Stand-in for the Evritra ID sign-in SDK, which is not rebuilt: signed out until a sign-in is
// stored (EnableSSO); the stored sign-in lives in a file beside the client config and lasts
// across starts until SignOut or ClearCredential.
using System;
using System.IO;
using Evritra.Account.SSO.Response;
using Evritra.Voice.Common;
using Newtonsoft.Json;

namespace Evritra.Account.SSO
{
    public class EvritraIdSSO
    {
        private readonly string _appId;

        public EvritraIdSSO(string appId)
        {
            _appId = appId;
        }

        private static string SignInFilename => Path.Combine(Paths.DataFolder, "signin.json");

        private static string DeviceId => Environment.MachineName;

        /// <summary>
        /// Signed in: the stored token and user. Signed out: the address of the sign-in page.
        /// </summary>
        public TokenResponse RequestTokenSilently()
        {
            var signIn = ReadSignIn();
            if (signIn == null)
            {
                return new TokenResponse()
                {
                    success = true,
                    status = (int)ResponseStatus.SUCCESS,
                    deviceId = DeviceId,
                    logonURL = new Uri($"http://localhost/evritraid/signin?appid={Uri.EscapeDataString(_appId)}")
                };
            }
            return new TokenResponse()
            {
                success = true,
                status = (int)ResponseStatus.SUCCESS,
                uadToken = signIn.Token,
                userId = signIn.UserId,
                userName = signIn.UserName,
                deviceId = DeviceId
            };
        }

        public SSOResponse EnableSSO(string token, string userId, string userName, string userGuid)
        {
            Directory.CreateDirectory(Paths.DataFolder);
            File.WriteAllText(SignInFilename, JsonConvert.SerializeObject(new SignIn()
            {
                Token = token,
                UserId = userId,
                UserName = userName,
                UserGuid = userGuid
            }));
            return Success(null);
        }

        public SSOResponse SignOut(string token, bool clearAll)
        {
            ClearCredential();
            return Success(null);
        }

        public bool ClearCredential()
        {
            File.Delete(SignInFilename);
            return true;
        }

        /// <summary>
        /// The profile of the signed-in user whose token is given; a failure for any other token.
        /// </summary>
        public SSOResponse GetUserProfile(string token)
        {
            var signIn = ReadSignIn();
            if (signIn == null || string.IsNullOrEmpty(token) || token != signIn.Token)
            {
                return new SSOResponse() { success = false, status = (int)ResponseStatus.INVALID_TOKEN };
            }
            return Success(JsonConvert.SerializeObject(new { lidId = signIn.UserId, userName = signIn.UserName }));
        }

        private static SSOResponse Success(string json)
        {
            return new SSOResponse() { success = true, status = (int)ResponseStatus.SUCCESS, jsonResponse = json };
        }

        private static SignIn ReadSignIn()
        {
            return File.Exists(SignInFilename) ? JsonConvert.DeserializeObject<SignIn>(File.ReadAllText(SignInFilename)) : null;
        }

        private class SignIn
        {
            public string Token { get; set; }

            public string UserId { get; set; }

            public string UserName { get; set; }

            public string UserGuid { get; set; }
        }
    }
}
