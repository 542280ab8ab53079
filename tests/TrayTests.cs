/*
 * Drives the tray and main-window entry points of the shared view model manager on the UI thread
 * and checks what they report through the recorded main-window events, view changes and engine
 * requests. Each test calls Start with set-up, which clears the recorded lists and waits for VSI
 * to be authorized, so assertions see only what that test caused. The tests share one client
 * through the "App" collection and run one at a time.
 */
using System.Linq;
using Evritra.Voice.Common;
using Evritra.Voice.DataModels.UI;
using Xunit;
using static Evritra.Voice.VoiceViewModel.Tests.Host;

namespace Evritra.Voice.VoiceViewModel.Tests
{
    [Collection("App")]
    public class TrayTests
    {
        /// <summary>
        /// Reads the most recent event of a type. Last throws when none was recorded, so a missing
        /// event fails the test. The lock is the one Record takes on the UI thread.
        /// </summary>
        private static object ArgsOf(MainWindowEventType type)
        {
            lock (MainWindowEvents)
            {
                return MainWindowEvents.Last(e => e.Type == type).Args;
            }
        }

        [Fact]
        public void MainWindowRequests()
        {
            // No launch argument; set-up writes the enabled-voice config and waits for the engine.
            Start(null, true);
            HintRowItem hint = null;
            Manager.WindowHintEvent = h => hint = h;
            // CheckFeaturesBeforeExit returns this handler's answer, which is false here; once the
            // handler is null, the test expects true (see the end of the test).
            Manager.CheckFeaturesBeforeExitEvent = () => false;

            Ui(() =>
            {
                Manager.TryToRefreshHotKey(new HotKeyData() { Type = HotKeyType.SoftwareHotKey, Name = "k" });
                Manager.ShowNotifyIcon();
                // An empty left-button item is expected to show as "Menu" in the
                // ChangeNotifyIconTextLeftBtn event.
                Manager.HandleLeftBtnStartItemChangedEvent("");
                Manager.HandleRightBtnStartItemChangedEvent("Voice");
                Manager.ShowNotifyIconContextMenu();
                Manager.ChangeNotifyIconContextMenu();
                Manager.ShowOOBEWindowFromSettings();
                Manager.ShowOOBEWIndowFromProSplitTips();
                Manager.ChangeModuleFeatures();
                // Expected to raise CloseClient with false as its Args.
                Manager.ExitApplication(false);
                // Start has already raised InstallOrUpdateService, so the later check reads the
                // latest one, which carries this call's true.
                Manager.UpdateLvaService(true);
                Manager.UWPAutoUpdateSettingChanged(true);
                Manager.UWPUpdateCheckManually();
                Manager.Win32AutoUpdateSettingChanged(false);
                Manager.Win32UpdateCheckManually();
                Manager.FDNSettingChanged(true);
                Manager.QueryVoicePanelStatus();
                Manager.WindowHintChanged(new HintRowItem() { hintLink = new HintLink() { linkText = "hint" } });
            });

            Assert.Equal("Menu", ArgsOf(MainWindowEventType.ChangeNotifyIconTextLeftBtn));
            Assert.Equal("Voice", ArgsOf(MainWindowEventType.ChangeNotifyIconTextRightBtn));
            Assert.Equal(false, ArgsOf(MainWindowEventType.CloseClient));
            Assert.Equal(true, ArgsOf(MainWindowEventType.InstallOrUpdateService));
            // These events are checked only for presence, not for their Args.
            foreach (var type in new[] { MainWindowEventType.TryToRefreshHotKey, MainWindowEventType.ShowNotifyIcon, MainWindowEventType.ShowNotifyIconContextMenu,
                MainWindowEventType.ChangeNotifyIconContentxMenu, MainWindowEventType.ShowOOBEFromSettings, MainWindowEventType.ShowOOBEFromProSplitTips,
                MainWindowEventType.ChangeModuleFeatures, MainWindowEventType.UWPAutoUpdateSettingChanged, MainWindowEventType.UWPUpdateCheckManually,
                MainWindowEventType.Win32AutoUpdateSettingChanged, MainWindowEventType.Win32UpdateCheckManually, MainWindowEventType.FDNSettingChanged,
                MainWindowEventType.QueryVoicePanelStatus })
            {
                Assert.True(Has(type), type.ToString());
            }
            Assert.Equal("hint", hint.hintLink.linkText);
            Assert.False(Manager.CheckFeaturesBeforeExit());
            Manager.CheckFeaturesBeforeExitEvent = null;
            Assert.True(Manager.CheckFeaturesBeforeExit());
        }

        [Fact]
        public void TrayIconFollowsAvailabilityMicrophoneAndUpdate()
        {
            Start(null, true);
            // Each row gives availability, microphone and update flag, and the expected icon. For
            // example, null availability with an update pending is expected to show
            // VSIUnavailable_HasUpgradePack.
            var cases = new[]
            {
                (vsi: (bool?)true, microphone: true, update: false, icon: VSIStatusType.VSIAvailable),
                (true, true, true, VSIStatusType.VSIAvailable_HasUpgradePack),
                (true, false, false, VSIStatusType.VSIAvailableMicrophoneMute),
                (true, false, true, VSIStatusType.VSIAvailableMicrophoneMute_HasUpgradePack),
                (false, false, false, VSIStatusType.VSIUnavailable),
                (null, true, true, VSIStatusType.VSIUnavailable_HasUpgradePack)
            };

            foreach (var c in cases)
            {
                // All three values are set in one UI call. The last ChangeNotifyIcon event must
                // reflect every value.
                Ui(() =>
                {
                    AudioDevices.SetMicrophoneOn(c.microphone);
                    Manager.HasNewUpdatePackage = c.update;
                    Manager.IsVSIAvailable = c.vsi;
                });
                Assert.Equal(c.icon, LastIcon());
            }
            // Start does not reset the microphone, and the client is shared, so the microphone is
            // turned back on here for the later tests.
            Ui(() =>
            {
                AudioDevices.SetMicrophoneOn(true);
                Manager.HasNewUpdatePackage = false;
            });
        }

        [Fact]
        public void FdnEventOpensThePanelAndWakesUp()
        {
            Start(null, true);

            Ui(() => Manager.HandleFDNEvent("open weather"));

            lock (ChangeViews)
            {
                // The FDN text is expected to open the voice panel in Ball placement, with the
                // text as the view's Data.
                Assert.Contains(ChangeViews, e => e.ToView == ViewType.VoicePanelView && e.Placement == EM_Placement.Ball && (string)e.Data == "open weather");
            }
            // The text should also send the engine a wake-up start request.
            Assert.True(Requested(Constants.MessageType_Cognition, Constants.CognitionCommand_Cognition_WakeupStart));
        }
    }
}
