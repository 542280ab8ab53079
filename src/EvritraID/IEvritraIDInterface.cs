/*
 * Sign-in contract that EvritraIDManager drives: it assigns the four callbacks before awaiting
 * Initialize, then reads EvritraID and LoginStatus and forwards login, logout and refresh calls.
 */
using System;
using System.Threading.Tasks;
using System.Windows;

namespace Evritra.Voice.VoiceViewModel.EvritraID
{
    /// <summary>
    /// An Evritra ID sign-in, as EvritraIDManager uses it.
    /// </summary>
    internal interface IEvritraIDInterface
    {
        Action<string, int> LogInSuccessEvent { get; set; }

        Action<int> LogOutEvent { get; set; }

        Action<int> RefreshTokenEvent { get; set; }

        Action<Uri, string, Action<EvritraIDData>> LogonUrlResponse { get; set; }

        EvritraIDData EvritraID { get; set; }

        EvritraIDLoginStatus LoginStatus { get; set; }

        Task Initialize();

        /// <summary>
        /// The manager passes the window its Login caller gave; without one, owner is null.
        /// </summary>
        Task LoginEvritraID(Window owner = null);

        Task LogOutEvritraID();

        Task RefreshEvritraIDStatus();

        void RefreshToken();
    }
}
