/*
 * Checks the account manager's sign-in flow against the SSO stub, the engine's recognizer and the
 * login and logout callbacks. Each test stores or clears a credential through the shared Sso
 * object and drives the manager through initialization, Login, LogOut, RefreshStatus or a
 * token-expired engine message. It then asserts the manager's status, the account the recognizer
 * holds and the statuses the callbacks recorded. xUnit builds a new instance for each test, so the
 * constructor's subscription and Dispose's reset frame every test, and Dispose leaves the manager
 * signed out for the next one.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evritra.Account.SSO;
using Evritra.Voice.Common;
using Evritra.Voice.VoiceEngine;
using Evritra.Voice.VoiceViewModel.EvritraID;
using Xunit;
using static Evritra.Voice.VoiceViewModel.Tests.Host;

namespace Evritra.Voice.VoiceViewModel.Tests
{
    /// <summary>
    /// Classes in the same xUnit collection never run in parallel, which matters here because the
    /// manager, the recognizer and Sso are shared by every test.
    /// </summary>
    [Collection("App")]
    public class AccountTests : IDisposable
    {
        /// <summary>
        /// Static, so every test and Dispose reach the same stored credential.
        /// </summary>
        private static readonly EvritraIdSSO Sso = new EvritraIdSSO("x");
        /// <summary>
        /// Statuses passed to the login and logout callbacks, in arrival order; the tests expect 1
        /// for each call.
        /// </summary>
        private readonly List<int> _logins = new List<int>();
        private readonly List<int> _logouts = new List<int>();

        public AccountTests()
        {
            Start(setUp: true);
            Account.SubscribeCallbackEvent(OnLogin, OnLogout);
        }

        public void Dispose()
        {
            Account.UnSubscribeCallback(OnLogin, OnLogout);
            Account.LogonUrlResponse = null;
            Sso.ClearCredential();
            // Re-initializing with no credential signs the manager out, as the first test shows,
            // so the next test starts offline.
            Account.InitialEvritraIDInstance().Wait();
        }

        private static EvritraIDManager Account => EvritraIDManager.Instance;

        private static VoiceRecognizeController Recognizer => VoiceRecognizeController.Instance;

        /// <summary>
        /// The copy is taken under the same lock OnLogin uses, so a test never reads the list while
        /// a callback adds to it.
        /// </summary>
        private List<int> Logins
        {
            get { lock (_logins) return new List<int>(_logins); }
        }

        private void OnLogin(string token, int status)
        {
            lock (_logins) _logins.Add(status);
        }

        private void OnLogout(int status)
        {
            lock (_logouts) _logouts.Add(status);
        }

        /// <summary>
        /// Stores the credential in the SSO stub, then initializes the manager, which signs that
        /// user in and raises one login callback.
        /// </summary>
        private static async Task SignIn(string token, string user)
        {
            Sso.EnableSSO(token, user, user + " name", "guid-" + user);
            await Account.InitialEvritraIDInstance();
        }

        [Fact]
        public async Task InitializeSignsInTheStoredUserOnly()
        {
            await SignIn("tok-1", "user-1");
            Assert.Equal(EvritraIDLoginStatus.ONLINE, Account.GetUserLoginStatus());
            Assert.Equal(("user-1", "tok-1"), (Recognizer.UserId, Recognizer.Token));

            Sso.ClearCredential();
            await Account.InitialEvritraIDInstance();
            Assert.Equal(EvritraIDLoginStatus.OFFLINE, Account.GetUserLoginStatus());
            Assert.Null(Account.GetEvritraIDData().Token);
            Assert.Single(Logins);
        }

        [Fact]
        public async Task LoginWhenSignedOutGivesTheAddressWhoseCallbackSignsIn()
        {
            Uri address = null;
            Action<EvritraIDData> complete = null;
            // Captures the address and the completion callback that the manager hands to
            // LogonUrlResponse.
            Account.LogonUrlResponse = (url, message, callback) => { address = url; complete = callback; };

            await Account.Login(null, ViewType.VoicePanelView);
            Assert.Equal(Uri.UriSchemeHttp, address?.Scheme);
            Assert.Equal(EvritraIDLoginStatus.OFFLINE, Account.GetUserLoginStatus());
            Assert.Empty(Logins);

            // Calling the captured callback with valid data completes the sign-in: one login with
            // status 1, and the recognizer takes the new account.
            complete(new EvritraIDData() { Token = "tok-2", UserID = "user-2", UserName = "Bea", UserGuid = "g-2" });
            Assert.Equal(new[] { 1 }, Logins);
            Assert.Equal(("user-2", "tok-2"), (Recognizer.UserId, Recognizer.Token));

            // Signed in now, a new login hands on no sign-in address.
            await Account.Login(null, ViewType.VoicePanelView);
            // The first Login set address, so null here means the handler ran again with no
            // address.
            Assert.Null(address);

            // The sign-in is stored, so the next start finds the user.
            await Account.InitialEvritraIDInstance();
            Assert.Equal("user-2", Account.GetEvritraIDData().UserID);
        }

        [Fact]
        public async Task SignInPageWithoutAValidTokenLeavesTheUserSignedOut()
        {
            Action<EvritraIDData> complete = null;
            Account.LogonUrlResponse = (url, message, callback) => complete = callback;
            await Account.Login(null, ViewType.VoicePanelView);

            // The token "error" comes back as "Error" and a blank token as null, and neither signs
            // the user in.
            complete(new EvritraIDData() { Token = "error", UserID = "user-3" });
            Assert.Equal("Error", Account.GetEvritraIDData().Token);
            complete(new EvritraIDData() { Token = " ", UserID = "user-3" });
            Assert.Null(Account.GetEvritraIDData().Token);
            Assert.Equal(EvritraIDLoginStatus.OFFLINE, Account.GetUserLoginStatus());
            Assert.Empty(Logins);
        }

        [Fact]
        public async Task LoginWhenSignedInGivesNoAddressAndSignsIn()
        {
            await SignIn("tok-4", "user-4");
            // Starts non-null so that the null assert proves the handler was called with no
            // address.
            var address = new Uri("http://unset/");
            Account.LogonUrlResponse = (url, message, callback) => address = url;

            await Account.Login(null, ViewType.VoicePanelView);
            Assert.Null(address);
            // One login from SignIn and one from Login.
            Assert.Equal(new[] { 1, 1 }, Logins);
            Assert.Equal(EvritraIDLoginStatus.ONLINE, Account.GetUserLoginStatus());
        }

        [Fact]
        public async Task LogOutClearsTheRecognizerAndTheStoredSignIn()
        {
            await SignIn("tok-5", "user-5");

            await Account.LogOut();
            Assert.Equal(new[] { 1 }, _logouts);
            Assert.Equal(((string)null, (string)null), (Recognizer.UserId, Recognizer.Token));

            // This test leaves the Sso credential in place, so staying offline here means LogOut
            // removed the stored sign-in.
            await Account.InitialEvritraIDInstance();
            Assert.Equal(EvritraIDLoginStatus.OFFLINE, Account.GetUserLoginStatus());
        }

        [Fact]
        public async Task ExpiredTokenFromTheEngineRefreshesTheRecognizersAccount()
        {
            await SignIn("tok-6", "user-6");
            // The same message is delivered twice: once with a new token stored, once with none.
            var expired = Host.Message(Constants.MessageType_Others, Constants.OthersCommand_Lid_TokenExpired);

            Sso.EnableSSO("tok-6b", "user-6", "Cy", "g-6");
            Deliver(expired);
            // Deliver is not awaited, so the test waits until the recognizer has the new token.
            WaitUntil(() => Recognizer.Token == "tok-6b");

            // No longer signed in: the refresh reports offline, and the recognizer is cleared.
            Sso.ClearCredential();
            Deliver(expired);
            WaitUntil(() => Recognizer.UserId == null && Recognizer.Token == null);
            Assert.Equal(EvritraIDLoginStatus.OFFLINE, Account.GetUserLoginStatus());
        }

        [Fact]
        public async Task RefreshStatusLogsOutOnceWhenTheTokenIsNoLongerValid()
        {
            await SignIn("tok-7", "user-7");

            await Account.RefreshStatus();
            Assert.Single(Logins);
            Assert.Empty(_logouts);
            Assert.Equal(EvritraIDLoginStatus.ONLINE, Account.GetUserLoginStatus());

            Sso.EnableSSO("tok-7b", "user-7", "Di", "g-7");
            // A new token for the same user invalidates the session; the second refresh finds the
            // user already offline and raises no further logout, so exactly one is recorded.
            await Account.RefreshStatus();
            await Account.RefreshStatus();
            Assert.Equal(new[] { 1 }, _logouts);
            Assert.Equal(EvritraIDLoginStatus.OFFLINE, Account.GetUserLoginStatus());
            Assert.Null(Recognizer.UserId);
        }

        [Fact]
        public async Task RefreshStatusForAnotherUserReturnsOnceTheUserIsSignedIn()
        {
            await SignIn("tok-8", "user-8");
            // Same token, different user: the refresh signs that user in, which gives a second
            // login callback.
            Sso.EnableSSO("tok-8", "user-8b", "Ed", "g-8");

            await Account.RefreshStatus();
            Assert.Equal(new[] { 1, 1 }, Logins);
            Assert.Equal("user-8b", Recognizer.UserId);
        }
    }
}
