/*
 * Exercises how Manager.ParseCommandLineArg reacts to command-line arguments: feature launches,
 * update notices, the on and off switches for Wov, the settings page and the tray menu. Each test
 * calls Start from the shared Host first. It runs Manager work through Ui, then checks the
 * Requests, ChangeViews and window-event records that Host gathers. The Collection("App")
 * attribute puts these test classes in one xUnit collection, so their tests run one at a time
 * against the same Manager.
 */
using Evritra.Voice.Common;
using Evritra.Voice.DataModels.UI;
using Evritra.Voice.VoiceSpeechService;
using MvaActivation.Win32;
using Xunit;
using static Evritra.Voice.VoiceViewModel.Tests.Host;

namespace Evritra.Voice.VoiceViewModel.Tests
{
    [Collection("App")]
    public class CommandLineTests
    {
        /// <summary>
        /// Every parse goes through Ui, like the other Manager calls in these tests.
        /// </summary>
        private static void Parse(string arg) => Ui(() => Manager.ParseCommandLineArg(arg));

        private static bool WakeupRequested(ACTIVATION_TYPE type)
        {
            // Content?.Content skips requests that carry no content. The static Equals compares
            // the boxed enum by value, where == on two objects would compare references.
            return Requests.Exists(r => r.Command == Constants.CognitionCommand_Cognition_WakeupStart && Equals(r.Content?.Content, type));
        }

        [Fact]
        public void FeatureCommandLinesActAtOnceWhenVsiIsAvailable()
        {
            Start(null, true);

            // The three feature arguments are parsed back to back. Cognition shows up as a wakeup
            // request of type COMMAND_LINE, while translation and dictation show up as view
            // changes.
            Parse(Constants.CommandLine_LvaCognition);
            Parse(Constants.CommandLine_LvaTranslation);
            Parse(Constants.CommandLine_LvaDictation);

            Assert.True(WakeupRequested(ACTIVATION_TYPE.COMMAND_LINE));
            Assert.True(Has(ChangeViews, ViewType.Translator));
            Assert.True(Has(ChangeViews, ViewType.VoiceInputMothed));
        }

        [Fact]
        public void FeatureCommandLinesWaitUntilVsiIsAvailable()
        {
            Start(null, true);
            // With IsVSIAvailable off, the three arguments must have no effect yet.
            Ui(() => Manager.IsVSIAvailable = false);

            Parse(Constants.CommandLine_LvaCognition);
            Parse(Constants.CommandLine_LvaTranslation);
            Parse(Constants.CommandLine_LvaDictation);
            Assert.False(WakeupRequested(ACTIVATION_TYPE.COMMAND_LINE));
            Assert.False(Has(ChangeViews, ViewType.Translator));
            Assert.False(Has(ChangeViews, ViewType.VoiceInputMothed));

            // After Authorize all three effects appear without parsing again, so the held
            // arguments were kept rather than dropped.
            Authorize();
            Assert.True(WakeupRequested(ACTIVATION_TYPE.COMMAND_LINE));
            Assert.True(Has(ChangeViews, ViewType.Translator));
            Assert.True(Has(ChangeViews, ViewType.VoiceInputMothed));
        }

        [Fact]
        public void FeatureCommandLineShowsSetUpWhileSetUpIsNotDone()
        {
            // Unlike its neighbours, this test calls Start with no arguments, and the expected
            // result is ShowOOBE instead of the Translator view.
            Start();
            Clear();

            Parse(Constants.CommandLine_LvaTranslation);

            Assert.True(Has(MainWindowEventType.ShowOOBE));
            Assert.False(Has(ChangeViews, ViewType.Translator));
        }

        [Fact]
        public void AiChipAsksForItsItemOnceTheEngineHasAuthorizedTheAccountAgain()
        {
            // The extra Start arguments are settings entries. AIChipItem=Weather picks the item
            // whose localized weather action text must reach the engine.
            Start(null, true, "AIChipOpen=true", "AIChipItem=Weather");
            Ui(() => Manager.SettingViewModelInstance.AIChipEnable = true);

            Parse(Constants.CommandLine_LvaAIChip);

            // The request is awaited with WaitUntil rather than checked at once. Content is an
            // object, so it is cast to string and compared with the localized
            // AIChip_Item_Action_Weather text.
            WaitUntil(() => Requests.Exists(r => r.Command == Constants.CognitionCommand_Cognition_TextRecognize
                && (string)r.Content.Content == Localization.PresenterDisplay.StringResources.AIChip_Item_Action_Weather));
        }

        [Fact]
        public void UpdateCommandLinesChangeTheTrayIconAndSettings()
        {
            Start(null, true);

            // The detected notice sets the flag, raises the window event and moves the tray icon
            // to the upgrade variant.
            Parse(Constants.CommandLine_LvaNewVersionDetected);
            Assert.True(Manager.SettingViewModelInstance.HasNewUpdatePackage);
            Assert.True(Has(MainWindowEventType.HasNewUpdatePackage));
            Assert.Equal(VSIStatusType.VSIAvailable_HasUpgradePack, LastIcon());

            // The not-detected notice is checked for the flag and icon only, with no window event
            // asserted.
            Parse(Constants.CommandLine_LvaNewVersionNotDetected);
            Assert.False(Manager.SettingViewModelInstance.HasNewUpdatePackage);
            Assert.Equal(VSIStatusType.VSIAvailable, LastIcon());
        }

        [Fact]
        public void WakeOnVoiceCommandLinesTurnItOnAndOff()
        {
            Start(null, true);

            // Turning Wov on must update both the controller flag and the settings toggle. Turning
            // it off is checked on the controller alone.
            Parse(Constants.CommandLine_LvaWovOn);
            Assert.True(VoiceActivationController.Instance.IsWovEnabled);
            Assert.True(Manager.SettingViewModelInstance.IsWakeUpByVoiceOn);

            Parse(Constants.CommandLine_LvaWovOff);
            Assert.False(VoiceActivationController.Instance.IsWovEnabled);
        }

        [Fact]
        public void WakeOnVoiceCommandLineWaitsUntilTheDriverIsReady()
        {
            Start(null, true);
            // Uninitializing the controller and clearing the flag leaves the driver not ready, so
            // the next argument must not enable Wov.
            Ui(() =>
            {
                VoiceActivationController.Instance.UninitActivation();
                VoiceActivationController.Instance.IsWovEnabled = false;
            });

            Parse(Constants.CommandLine_LvaWovOn);
            Assert.False(VoiceActivationController.Instance.IsWovEnabled);

            // Re-initializing with the WOV component applies the pending request on its own,
            // without another parse.
            Ui(() => VoiceActivationController.Instance.InitActivation((uint)VoiceActivationComponent.WOV));
            Assert.True(VoiceActivationController.Instance.IsWovEnabled);
        }

        [Fact]
        public void SettingsAndTrayMenuCommandLines()
        {
            Start(null, true);

            Parse(Constants.CommandLine_LvaWovSettings);
            // ChangeViews is searched while locked on itself, so the scan is not disturbed by
            // other code that adds entries under the same lock.
            lock (ChangeViews)
            {
                Assert.Contains(ChangeViews, e => e.ToView == ViewType.SettingView && e.SettingSubView == ViewType.AssistSetting);
            }

            // An empty argument and lva:restart must both open the tray context menu. Clear before
            // each pass stops the first pass's event from satisfying the second.
            foreach (var arg in new[] { "", "lva:restart" })
            {
                Clear();
                Parse(arg);
                Assert.True(Has(MainWindowEventType.ShowNotifyIconContextMenu));
            }
        }
    }
}
