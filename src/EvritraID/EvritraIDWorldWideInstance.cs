using Evritra.Account.SSO;
using Evritra.Account.SSO.Response;
using Evritra.Voice.Common;
using Evritra.Voice.Common.LUDP;
using Evritra.Voice.DataModels.UI;
using Evritra.Voice.Localization.PresenterDisplay;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace Evritra.Voice.VoiceViewModel.EvritraID
{
    /// <summary>
    /// global EvritraID login for LVA
    /// </summary>
    internal class EvritraIDWorldWideInstance : IEvritraIDInterface
    {
        /// <summary>
        /// login success callback event
        /// string:uadToken;int :EvritraIDLoginStatus
        /// </summary>
        public Action<string, int> LogInSuccessEvent { get; set; }

        /// <summary>
        /// refresh token callback 
        /// </summary>
        public Action<int> RefreshTokenEvent { get; set; }

        /// <summary>
        /// logout callback event
        /// </summary>
        public Action<int> LogOutEvent { get; set; }

        /// <summary>
        /// logonURL callback event
        /// </summary>
        public Action<Uri, string, Action<EvritraIDData>> LogonUrlResponse { get; set; }

        /// <summary>
        /// failed callback
        /// </summary>
        public Action<string> LogOnErrorEvent { get; set; }

        /// <summary>
        /// initialize completing notify event
        /// </summary>
        public Action InitializedEvent { get; set; }

        /// <summary>
        /// EvritraID user information
        /// </summary>
        public EvritraIDData EvritraID { get; set; }

        /// <summary>
        /// EvritraID login status
        /// </summary>
        public EvritraIDLoginStatus LoginStatus { get; set; }

        /// <summary>
        /// logonURL received from AAK, which will direct user to the logon page if not null
        /// </summary>
        public Uri LogonURL { get; set; }

        /// <summary>
        /// Evritra SSO SDK
        /// </summary>
        private readonly EvritraIdSSO ssoAgent;

        /// <summary>
        /// appID by AAK
        /// </summary>

        public string S_EvritraAppID { get; set; } = "YOUR_APP_ID";
        /// <summary>
        /// initialize flag
        /// </summary>

        public bool IsInitialized { get; set; } = false;
        /// <summary>
        /// End Point flag
        /// </summary>
        public bool IsChinaEndPoint { get; set; } = false;

        public EvritraIDWorldWideInstance()
        {
            // The SDK agent is built with the default value of S_EvritraAppID; changing that
            // property after construction does not affect the agent, but it does affect the AppID
            // stored by Initialize.
            ssoAgent = new EvritraIdSSO(S_EvritraAppID);
        }

        /// <summary>
        /// call EvritraID SDK to login
        /// Request token from SSO SDK. If no valid user toke (UAD token) is found on PC, SSO SDK will return a logon URL. 
        /// It's the upper-layer apps's work to direct user to the logon URL to finish EvritraID login.After login, user info 
        /// can be got from logon URL
        /// </summary>
        /// <returns>success flag</returns>
        private bool Login()
        {
            Logger.Instance.Info(nameof(EvritraIDWorldWideInstance),
                "Login", "begin and login url is {0}", LogonURL?.ToString());

            bool flag = false;
            try
            {
                #region RequestToken
                // request UAD token from SSO SDK
                string s_Message = "";
                // Only a sign-in address given by this request is handed on.
                LogonURL = null;
                var response = ssoAgent.RequestTokenSilently();

                var s_Token = "";

                if (response.success)
                {
                    //user not login
                    if (IsValidURL(response.logonURL))
                    {
                        this.EvritraID.DeviceID = response.deviceId;
                        // valid logonURL returned
                        LogonURL = response.logonURL;
                        // Returns true even though nobody is signed in yet; the login finishes
                        // later when the UI calls back through LogonUrlResponse.
                        flag = true;
                    }
                    else
                    {
                        //user has login
                        Logger.Instance.Error(nameof(EvritraIDWorldWideInstance),
                            "Login", "RequestToken: Success, but logonURL is null, it indicate that lenovoid has login.");

                        s_Token = response.uadToken;
                        if (IsSSOTokenValid(s_Token))
                        {
                            this.EvritraID.Token = s_Token;
                            this.EvritraID.NickName = response.userName;
                            this.EvritraID.UserID = response.userId;
                            this.EvritraID.DeviceID = response.deviceId;
                            this.EvritraID.UserName = response.userName;

                            LoginStatus = EvritraIDLoginStatus.ONLINE;
                            flag = true;

                            // OnLoginCallback copies fields from the same object it writes into,
                            // so here its effect is only the status check, EnableSSO and the
                            // success event.
                            OnLoginCallback(this.EvritraID);
                            s_Message = "Has been Login!";
                        }
                        else
                        {
                            s_Message = StringResources.EvritraID_Error_InvalidURL;
                            flag = false;
                        }

                    }
                }
                else
                {
                    Logger.Instance.Error(nameof(EvritraIDWorldWideInstance),
                            "Login", "RequestToken: failed");
                    s_Message = GetEvritraIDErrorMessage(response.status);
                    // On failure every field is cleared except UserGuid, which is left as it was.
                    LoginStatus = EvritraIDLoginStatus.OFFLINE;
                    this.EvritraID.Token = "";
                    this.EvritraID.UserID = "";
                    this.EvritraID.NickName = "";
                    this.EvritraID.DeviceID = "";
                    this.EvritraID.HeadImageUrl = "";
                    this.EvritraID.UserName = "";

                }
                #endregion
                // This runs on every path through the try, including failures. LogonURL holds a
                // URL only when this request gave a new valid one. OnLoginCallback is passed so
                // the sign-in page can report the user data back.
                LogonUrlResponse?.Invoke(LogonURL, s_Message, OnLoginCallback);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(nameof(EvritraIDWorldWideInstance),
                "Login", "Failed for {0}", ex.Message);
            }

            Logger.Instance.Info(nameof(EvritraIDWorldWideInstance), "Login", "End");
            return flag;
        }

        /// <summary>
        /// GetEvritraIDErrorMessage
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        private string GetEvritraIDErrorMessage(int status)
        {
            Logger.Instance.Info(nameof(EvritraIDWorldWideInstance),
                "GetEvritraIDErrorMessage", string.Format("Begin and status is {0}", status));
            string s_Message = "";
            try
            {
                switch (status)
                {
                    // Known SDK status codes map to localized messages. Status 1 gives an empty
                    // message, and any unlisted code gives the default message.
                    case 8:
                        s_Message = StringResources.EvritraID_Error_0008;
                        break;

                    case 1001:
                        s_Message = StringResources.EvritraID_Error_1001;
                        break;

                    case 1002:
                        s_Message = StringResources.EvritraID_Error_1002;
                        break;

                    case 1003:
                        s_Message = StringResources.EvritraID_Error_1003;
                        break;

                    case 1004:
                        s_Message = StringResources.EvritraID_Error_1004;
                        break;

                    case 1:
                        break;
                    default:
                        s_Message = StringResources.EvritraID_Error_Default;
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Info(nameof(EvritraIDWorldWideInstance),
                    "GetEvritraIDErrorMessage", "Failed for " + ex.Message);
            }

            Logger.Instance.Info(nameof(EvritraIDWorldWideInstance),
                "GetEvritraIDErrorMessage", "End");

            return s_Message;
        }

        /// <summary>
        /// login callback with the user information returned from the logon URL
        /// </summary>
        /// <param name="evritraIDInfo"></param>
        private void OnLoginCallback(EvritraIDData evritraIDInfo)
        {
            try
            {
                Logger.Instance.Info(nameof(EvritraIDWorldWideInstance),
                "OnLoginCallback", "Begin");

                this.EvritraID.Token = evritraIDInfo.Token;
                this.EvritraID.UserID = evritraIDInfo.UserID;
                this.EvritraID.NickName = evritraIDInfo.NickName;
                this.EvritraID.UserGuid = evritraIDInfo.UserGuid;
                this.EvritraID.UserName = evritraIDInfo.UserName;

                // now, user has logged in (with a valid UAD token)
                if (IsSSOTokenValid(EvritraID.Token))
                {
                    LVALudp.Instance.IsLoginIn = true;
                    LoginStatus = EvritraIDLoginStatus.ONLINE;

                    // Registers the signed-in user with system single sign-on. A failure is only
                    // logged; the login still counts as successful and the success event still
                    // fires.
                    SSOResponse enableSSOResponse = ssoAgent.EnableSSO(
                        EvritraID.Token, EvritraID.UserID, EvritraID.UserName, EvritraID.UserGuid);
                    int status;
                    if (!IsSSOResponseSuccess(enableSSOResponse, out status))
                    {
                        Logger.Instance.Error(nameof(EvritraIDWorldWideInstance),
                            "OnLoginCallback", "EnableSSO: Failure, status = {0}", status.ToString());
                    }
                    // The token is not handed out through the event; listeners get only the status
                    // and read EvritraID for details.
                    LogInSuccessEvent?.Invoke(string.Empty, (int)EvritraIDLoginStatus.ONLINE);
                }
                else if (IsSSOTokenError(EvritraID.Token))
                {
                    // Invalid token
                    EvritraID.Token = "Error";
                    Logger.Instance.Error(nameof(EvritraIDWorldWideInstance),
                        "OnLoginCallback", "Error: Invalid token returned from logon URL");
                }
                else
                {
                    // no valid token returned - reset token back to NULL to forbid certain operation
                    EvritraID.Token = null;
                    Logger.Instance.Error(nameof(EvritraIDWorldWideInstance),
                        "OnLoginCallback", "Warning: No valid token returned from logon URL (assume user did not login)");
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(nameof(EvritraIDWorldWideInstance),
                "OnLoginCallback", "Failed for {0}", ex.Message);
            }

            Logger.Instance.Info(nameof(EvritraIDWorldWideInstance),
                "OnLoginCallback", "End");
        }

        /// <summary>
        /// is uri valid flag
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        private bool IsValidURL(Uri url)
        {
            // Only absolute http or https addresses count as a sign-in page; any other scheme is
            // treated as "no URL", which Login reads as the user already being signed in.
            return null != url && (Uri.UriSchemeHttp == url.Scheme || Uri.UriSchemeHttps == url.Scheme);
        }

        /// <summary>
        /// IsSSOResponseSuccess
        /// </summary>
        /// <param name="response"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        private bool IsSSOResponseSuccess(SSOResponse response, out int status)
        {
            // A null response reports status -1, so callers can always log a status value.
            status = response != null ? response.status : -1;
            // Success needs both the success flag and a status equal to ResponseStatus.SUCCESS; a
            // response with success set but another status counts as a failure.
            return response != null && response.success && Convert.ToInt32(ResponseStatus.SUCCESS) == response.status;
        }

        /// <summary>
        /// token is error token
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        private bool IsSSOTokenError(string token)
        {
            // The literal token "Error", in any letter case, is treated as an error marker;
            // OnLoginCallback stores it the same way.
            return !string.IsNullOrWhiteSpace(token) && string.Equals("Error", token, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// token is valid flag
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        private bool IsSSOTokenValid(string token)
        {
            // A token is usable only if it is not null, empty or whitespace and is not the "Error"
            // marker.
            return !string.IsNullOrWhiteSpace(token) && !IsSSOTokenError(token);
        }
        /// <summary>
        /// Logout from EvritraID introduces logout event. 
        /// </summary>
        /// <returns></returns>
        private async Task<bool> ClearToken(bool forceClear)
        {
            Logger.Instance.Info(nameof(EvritraIDWorldWideInstance),
               "ClearToken", "Begin and forceClear = {0}", forceClear);
            bool bRet = false;
            // A forced clear skips the SSO sign-out and the field reset and only removes the
            // stored credential.
            if (forceClear)
            {
                return ClearCredential();
            }

            try
            {
                // sign out in a background thread
                await Task.Run(() =>
                {
                    Logger.Instance.Info(nameof(EvritraIDWorldWideInstance),
                        "ClearToken", "RequestToken: Success, but logonURL is null");

                    int status;
                    // Uses the current token; if it is already empty or null, what happens depends
                    // on the SDK's SignOut.
                    SSOResponse ssoResponse = ssoAgent.SignOut(EvritraID.Token, true);
                    if (IsSSOResponseSuccess(ssoResponse, out status))
                    {
                        Logger.Instance.Info(nameof(EvritraIDWorldWideInstance),
                            "ClearToken", "Logout: Success");

                        // Fields are reset only after a confirmed sign-out; on failure the user
                        // stays ONLINE.
                        this.EvritraID.Token = "";
                        this.EvritraID.NickName = "";
                        this.EvritraID.UserID = "";
                        this.EvritraID.DeviceID = "";
                        this.EvritraID.UserName = "";

                        LoginStatus = EvritraIDLoginStatus.OFFLINE;
                        bRet = true;
                    }
                    else
                    {
                        Logger.Instance.Info(nameof(EvritraIDWorldWideInstance),
                            "ClearToken", "Logout: Failure, status = {0}", status.ToString());
                    }
                });
            }
            catch (Exception e)
            {
                Logger.Instance.Error(nameof(EvritraIDWorldWideInstance),
                    "ClearToken", "Logout: Exception = {0}", e.Message);
            }

            return bRet;
        }

        private bool ClearCredential()
        {
            try
            {
                Logger.Instance.Info(nameof(EvritraIDWorldWideInstance), "ClearCredential", "Begin");
                var ret = ssoAgent.ClearCredential();
                if (ret)
                {
                    // Only the token is cleared here; the other user fields and LoginStatus keep
                    // their values.
                    this.EvritraID.Token = null;
                    Logger.Instance.Info(nameof(EvritraIDWorldWideInstance), "ClearCredential", " Success");
                }
                else
                {
                    Logger.Instance.Error(nameof(EvritraIDWorldWideInstance), "ClearCredential", "Failure");
                }
                return ret;
            }
            catch (Exception e)
            {
                Logger.Instance.Info(nameof(EvritraIDWorldWideInstance),
                    "ClearCredential", "Exception = {0}", e.Message);
            }
            return false;
        }
        /// <summary>
        /// refresh lenovoid login status
        /// </summary>
        /// <returns></returns>
        public async Task RefreshEvritraIDStatus()
        {
            // Task.Run receives the async lambda as a Func<Task>, so awaiting it waits until the
            // refresh has finished.
            await Task.Run(new Func<Task>(async () =>
            {
                Logger.Instance.Info(nameof(EvritraIDWorldWideInstance),
                                               "RefreshEvritraIDStatus", "begin");
                try
                {
                    // Nothing is done until IsVSIAvailable has a value; a null value counts as
                    // "not ready" and the check is skipped quietly.
                    if (!ViewModelManager.Instance.IsVSIAvailable.HasValue)
                    {
                        return;
                    }
                    var profileResponse = ssoAgent.GetUserProfile(EvritraID.Token);
                    if (profileResponse != null && profileResponse.success && !string.IsNullOrEmpty(profileResponse.jsonResponse))
                    {
                        var responseObj = JObject.Parse(profileResponse.jsonResponse);

                        if (responseObj != null)
                        {
                            // If the profile belongs to the same user, nothing changes and no
                            // event fires. A different or missing lidId triggers a full token
                            // refresh.
                            if (responseObj["lidId"]?.ToString() == EvritraID.UserID)
                            {
                                Logger.Instance.Info(nameof(EvritraIDWorldWideInstance),
                                                                       "RefreshEvritraIDStatus", "Return because the request new user is the old user, indicate that the user has no changed .");
                                return;
                            }

                            await RefreshEvritraIDUADToken();

                            LogInSuccessEvent?.Invoke(
                                this.EvritraID.Token,
                                string.IsNullOrEmpty(EvritraID.Token) ?
                                (int)EvritraIDLoginStatus.OFFLINE : (int)EvritraIDLoginStatus.ONLINE);
                        }
                    }
                    else
                    {
                        // When the response itself is null, this line throws. The exception is
                        // caught below, so the refresh ends with only a log entry.
                        if (profileResponse.status == 1001)
                        {
                            await RefreshEvritraIDUADToken();
                        }
                        else
                        {
                            // The logout event fires only when the status changes from ONLINE, so
                            // repeated failures raise it once.
                            if (LoginStatus == EvritraIDLoginStatus.ONLINE)
                            {
                                Logger.Instance.Info(nameof(EvritraIDWorldWideInstance),
                                                            "RefreshEvritraIDStatus", "get lenovoid login status offline.");
                                this.EvritraID.Token = "";
                                this.EvritraID.NickName = "";
                                this.EvritraID.UserID = "";
                                this.EvritraID.DeviceID = "";
                                this.EvritraID.UserName = "";
                                LoginStatus = EvritraIDLoginStatus.OFFLINE;

                                // The argument 1 is the value this class always passes to
                                // LogOutEvent; LogOutEvritraID passes the same value.
                                LogOutEvent?.Invoke(1);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(nameof(EvritraIDWorldWideInstance),
                         "RefreshEvritraIDStatus", "Failed for {0}", ex.Message);
                }

                Logger.Instance.Info(nameof(EvritraIDWorldWideInstance), "RefreshEvritraIDStatus", "End");
            }));
        }

        /// <summary>
        /// refresh UAD token
        /// </summary>
        /// <returns></returns>
        public async Task RefreshEvritraIDUADToken()
        {
            await Task.Run(() =>
            {
                {
                    Logger.Instance.Info(nameof(EvritraIDWorldWideInstance),
                         "RefreshEvritraIDUADToken", "begin");
                    try
                    {
                        // Waits for the network at most ten times one second, about ten seconds,
                        // then requests the token anyway; an offline PC still gets a request after
                        // the wait.
                        int i = 0;
                        while (
                            !NetworkHelper.CheckNet()
                            && i < 10)
                        {
                            // Blocks the thread-pool thread on purpose; this whole body already
                            // runs inside Task.Run, so the caller's thread is not held.
                            Task.Delay(1000).Wait();
                            i++;
                        }
                        var response = ssoAgent.RequestTokenSilently();
                        #region verify status
                        // Status 1001 gets exactly one retry after a fixed wait of about ten
                        // seconds (10 x 1000 ms), whether or not the network comes back in that
                        // time.
                        if (response.status == 1001)
                        {
                            Logger.Instance.Error(nameof(EvritraIDWorldWideInstance),
                                 "RefreshEvritraIDUADToken", string.Format("first get failed {0}", response.status));
                            int ij = 0;
                            while (
                                ij < 10)
                            {
                                Task.Delay(1000).Wait();
                                ij++;
                            }
                            response = ssoAgent.RequestTokenSilently();
                        }
                        Logger.Instance.Info(nameof(EvritraIDWorldWideInstance),
               "RefreshEvritraIDUADToken", string.Format("lenovoid status is {0}", response.status));
                        #endregion

                        response = ssoAgent.RequestTokenSilently();
                        int status;
                        var bRet = false;
                        // The request on the line above is always made, so a successful refresh
                        // issues two or three RequestTokenSilently calls in total; only the last
                        // response decides the outcome.
                        if (IsSSOResponseSuccess(response, out status) && IsSSOTokenValid(response.uadToken))
                        {
                            bRet = true;
                            this.EvritraID.Token = response.uadToken;
                            this.EvritraID.UserID = response.userId;
                            this.EvritraID.NickName = response.userName;
                            this.EvritraID.UserName = response.userName;
                            this.EvritraID.DeviceID = response.deviceId;
                            LoginStatus = EvritraIDLoginStatus.ONLINE;
                        }

                        if (!bRet)
                        {
                            this.EvritraID.Token = null;
                            this.EvritraID.UserID = "";
                            this.EvritraID.NickName = "";
                            this.EvritraID.UserName = "";
                            this.EvritraID.DeviceID = "";
                            LoginStatus = EvritraIDLoginStatus.OFFLINE;
                            Logger.Instance.Error(nameof(EvritraIDWorldWideInstance),
                        "RefreshEvritraIDUADToken", "FAILED for " + status);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Instance.Error(nameof(EvritraIDWorldWideInstance),
                            "RefreshEvritraIDUADToken", "Failed for {0}", ex.Message);
                    }

                    Logger.Instance.Info(nameof(EvritraIDWorldWideInstance), "RefreshEvritraIDUADToken", "End");
                }
            });
        }

        /// <summary>
        /// initialize and login
        /// </summary>
        /// <returns></returns>
        public async Task Initialize()
        {
            await Task.Run(() =>
            {
                Logger.Instance.Info(nameof(EvritraIDWorldWideInstance),
                                    "Initialize", "begin");
                try
                {
                    // Creates a new EvritraIDData on every call, replacing any earlier user data.
                    // Login and the other methods use this object without a null check, so
                    // Initialize must run first.
                    this.EvritraID = new EvritraIDData() { AppID = S_EvritraAppID };
                    // request UAD token from SSO SDK
                    var response = ssoAgent.RequestTokenSilently();
                    // Unlike Login, a success response without a valid token is treated as signed
                    // out here; the logon URL is not used.
                    if (IsSSOResponseSuccess(response, out var status))
                    {
                        // SSO SDK successfully returns UAD token - user has login on the PC
                        Logger.Instance.Info(nameof(EvritraIDWorldWideInstance),
                            "RequestToken", "RequestToken: Success, UAD token returned (no user interaction required)");
                        if (IsSSOTokenValid(response.uadToken))
                        {
                            this.EvritraID.Token = response.uadToken;
                            this.EvritraID.UserID = response.userId;
                            this.EvritraID.NickName = response.userName;
                            this.EvritraID.UserName = response.userName;
                            this.EvritraID.DeviceID = response.deviceId;
                            LoginStatus = EvritraIDLoginStatus.ONLINE;
                            LVALudp.Instance.IsLoginIn = true;

                            // Fires without the token, the same as in OnLoginCallback.
                            LogInSuccessEvent?.Invoke(string.Empty, (int)EvritraIDLoginStatus.ONLINE);
                        }
                        else
                        {
                            this.EvritraID.Token = null;
                            this.EvritraID.UserID = "";
                            this.EvritraID.NickName = "";
                            this.EvritraID.UserName = "";
                            this.EvritraID.DeviceID = "";
                            LoginStatus = EvritraIDLoginStatus.OFFLINE;
                            Logger.Instance.Error(nameof(EvritraIDWorldWideInstance),
                                "RequestToken", "RequestToken: Success, but invalid uadToken");
                        }
                    }
                    else
                    {
                        // user has not login on the PC - no UAD token returned from SSO SDK
                        this.EvritraID.Token = null;
                        this.EvritraID.UserID = "";
                        this.EvritraID.NickName = "";
                        this.EvritraID.UserName = "";
                        this.EvritraID.DeviceID = "";
                        LoginStatus = EvritraIDLoginStatus.OFFLINE;
                        Logger.Instance.Error(nameof(EvritraIDWorldWideInstance),
                            "RequestToken", "RequestToken: Failure, status = {0}", status.ToString());
                    }

                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(nameof(EvritraIDWorldWideInstance),
                        "Initialize", "Failed for {0}", ex.Message);
                }
                // Set and raised even when the try failed, so listeners know initialization has
                // ended, not that a user is signed in.
                IsInitialized = true;
                InitializedEvent?.Invoke();
                Logger.Instance.Info(nameof(EvritraIDWorldWideInstance), "Initialize", "End");
            });
        }

        /// <summary>
        /// Login
        /// </summary>
        /// <param name="owner"></param>
        /// <returns></returns>
        public async Task LoginEvritraID(Window owner = null)
        {
            await Task.Run(() =>
            {
                // if lenovoid login failed,reset the status
                if (!Login())
                {
                    LoginStatus = EvritraIDLoginStatus.OFFLINE;
                }
            });
        }

        /// <summary>
        /// Logout from EvritraID 
        /// </summary>
        /// <returns></returns>
        public async Task LogOutEvritraID()
        {
            Logger.Instance.Info(nameof(EvritraIDWorldWideInstance),
                "LogOutEvritraID", "Begin");
            // Not forced, so the SSO session is signed out; the credential store is not cleared.
            if (await ClearToken(false))
            {
                LoginStatus = EvritraIDLoginStatus.OFFLINE;
                LogOutEvent?.Invoke(1);
                // Cleared only on a successful sign-out; after a failure the app still treats the
                // user as signed in.
                LVALudp.Instance.IsLoginIn = false;
            }
            else
            {
                Logger.Instance.Error(nameof(EvritraIDWorldWideInstance),
                    "LogOutEvritraID", "Logout failed");
            }

            Logger.Instance.Info(nameof(EvritraIDWorldWideInstance), "LogOutEvritraID", "End");
        }

        /// <summary>
		/// nothing
		/// </summary>
		public void DisposeInstance()
        {
        }

        /// <summary>
        /// RefreshToken
        /// </summary>
        public async void RefreshToken()
        {
            await RefreshEvritraIDUADToken();
            // An empty or null token is reported as OFFLINE; the state set by
            // RefreshEvritraIDUADToken determines which.
            RefreshTokenEvent?.Invoke(string.IsNullOrEmpty(EvritraID.Token) ?
                (int)EvritraIDLoginStatus.OFFLINE : (int)EvritraIDLoginStatus.ONLINE);
        }
    }
}
