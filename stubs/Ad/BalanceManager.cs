// Stand-in for the billing service, which is not rebuilt: every account is unpaid; only a
// test's own call sets IsPaiedAccount. It asks the views about a missing balance through
// ViewModelManager's dialog event.
using System;
using System.Threading.Tasks;
using Evritra.Voice.Common;
using Evritra.Voice.DataModels.UI;
using Evritra.Voice.Localization.PresenterDisplay;

namespace Evritra.Voice.VoiceViewModel
{
    public class BalanceManager
    {
        public static BalanceManager Instance { get; } = new BalanceManager();

        public bool IsPaiedAccount { get; set; }

        /// <summary>
        /// Raised when the account's balance status may have changed.
        /// </summary>
        public Action UpdateAccountBalanceStatus;

        /// <summary>
        /// The minutes of service left: none.
        /// </summary>
        public Task<int> GetAvailableTimeAsync()
        {
            return Task.FromResult(0);
        }

        /// <summary>
        /// Asks the views whether to buy more time; a yes starts the purchase. The restart runs
        /// only once the account is paid.
        /// </summary>
        public void PromptForNoBalance(ViewType fromView, object owner, Action restart)
        {
            var answer = ViewModelManager.Instance.ShowMessageDialogEvent?.Invoke(new ChangeViewEventArgs()
            {
                FromView = fromView,
                ToView = ViewType.MessageDialog,
                Sender = owner,
                MessageDialogType = Dialog_Type.Confirm,
                MainMessage = StringResources.NoBalance_Prompt
            });
            if (answer == true)
            {
                StartPurchase();
                if (IsPaiedAccount)
                {
                    restart?.Invoke();
                }
            }
        }

        public void StartPurchase()
        {
            Logger.Instance.Info(nameof(BalanceManager), "StartPurchase", "Purchase is not available here; the account stays unpaid");
        }
    }
}
