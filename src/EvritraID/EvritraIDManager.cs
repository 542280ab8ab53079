using System;
using System.Threading.Tasks;
using System.Windows;
using Evritra.Voice.Common;

namespace Evritra.Voice.VoiceViewModel.EvritraID
{
    /// <summary>
    /// The client's Evritra ID account: creates the sign-in, and hands its login, logout and
    /// refresh callbacks to the subscribers.
    /// </summary>
    public class EvritraIDManager
    {
        private static readonly string ClassName = nameof(EvritraIDManager);

        private IEvritraIDInterface _instance;
        private Action<string, int> _loginCallback;
        private Action<int> _logoutCallback;

        public static EvritraIDManager Instance { get; } = new EvritraIDManager();

        public event Action<int> RefreshTokenEvent;

        /// <summary>
        /// The sign-in page's address (null when the SDK gave none), a message, and the callback
        /// through which the page reports the signed-in user.
        /// </summary>
        public Action<Uri, string, Action<EvritraIDData>> LogonUrlResponse { get; set; }

        public void SubscribeCallbackEvent(Action<string, int> login, Action<int> logout)
        {
            _loginCallback += login;
            _logoutCallback += logout;
        }

        public void UnSubscribeCallback(Action<string, int> login, Action<int> logout)
        {
            _loginCallback -= login;
            _logoutCallback -= logout;
        }

        /// <summary>
        /// Creates the sign-in and initializes it, which signs in a stored user.
        /// </summary>
        public async Task InitialEvritraIDInstance()
        {
            var instance = new EvritraIDWorldWideInstance();
            instance.LogInSuccessEvent = (token, status) => _loginCallback?.Invoke(token, status);
            instance.LogOutEvent = status => _logoutCallback?.Invoke(status);
            instance.RefreshTokenEvent = status => RefreshTokenEvent?.Invoke(status);
            instance.LogonUrlResponse = (url, message, callback) => LogonUrlResponse?.Invoke(url, message, callback);
            _instance = instance;
            await instance.Initialize();
            Logger.Instance.Info(ClassName, "InitialEvritraIDInstance", "status={0}", instance.LoginStatus);
        }

        public EvritraIDData GetEvritraIDData()
        {
            return _instance?.EvritraID;
        }

        public EvritraIDLoginStatus GetUserLoginStatus()
        {
            return _instance?.LoginStatus ?? EvritraIDLoginStatus.OFFLINE;
        }

        public async Task Login(Window owner, ViewType fromView)
        {
            Logger.Instance.Info(ClassName, "Login", "from {0}", fromView);
            if (_instance != null)
            {
                await _instance.LoginEvritraID(owner);
            }
        }

        public async Task LogOut()
        {
            if (_instance != null)
            {
                await _instance.LogOutEvritraID();
            }
        }

        public void RefreshToken()
        {
            _instance?.RefreshToken();
        }

        public async Task RefreshStatus()
        {
            if (_instance != null)
            {
                await _instance.RefreshEvritraIDStatus();
            }
        }
    }
}
