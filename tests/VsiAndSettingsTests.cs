/*
 * Checks how VSI property updates, microphone state, settings, context, the hot key and monitor
 * power reach the engine requests, the view models, the tray icon and the config file. Each test
 * starts the client with set-up, acts on the UI thread, and then inspects the requests recorded
 * since that start. Shared state that Start does not reset is restored in finally blocks, because
 * every test runs in the same client. This state is the paid-account flag, the custom commands
 * file and the microphone handler.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Evritra.Voice.Common;
using Evritra.Voice.DataModels;
using Evritra.Voice.DataModels.Command;
using Evritra.Voice.DataModels.UI;
using Evritra.Voice.DataModels.VoiceInput;
using Evritra.Voice.Message;
using Evritra.Voice.VoiceEngine.Setting;
using Evritra.Voice.VoiceSpeechService;
using Evritra.Voice.VoiceViewModel.Util;
using MvaActivation.Win32;
using Xunit;
using static Evritra.Voice.VoiceViewModel.Tests.Host;

namespace Evritra.Voice.VoiceViewModel.Tests
{
    [Collection("App")]
    public class VsiAndSettingsTests
    {
        /// <summary>
        /// FindLast returns null when no request has this command, so reading its Content then
        /// throws and fails the test.
        /// </summary>
        private static ClientMessage LastRequest(string command) => Requests.FindLast(r => r.Command == command);

        /// <summary>
        /// Collects the CustomContext payloads of all requests since the start and returns the
        /// context of the latest ad-renderer state update. Last throws if none was sent.
        /// </summary>
        private static string AdRendererState()
        {
            return Requests.Select(r => r.Content?.Content).OfType<CustomContext>()
                .Last(c => c.Name == Constants.CognitionCommand_Cognition_ContextUpdate_AdRendererState).Context;
        }

        [Fact]
        public void VsiPropertyUpdateSetsAvailabilityAdStateAndShortcuts()
        {
            // Written before Start so that the start loads it. The test expects the shortcut
            // request to carry the same names under "InvocationName".
            File.WriteAllText(Paths.CustomCommandsFilename, "[{\"Id\":\"c1\",\"InvocationNames\":[\"open mail\",\"mail\"]}]");
            try
            {
                Start(null, true);
                // After the start's authorization with an unpaid account, the ad renderer is
                // expected to be ready.
                Assert.Contains("\"ready\":true", AdRendererState());
                Assert.Equal("[{\"Id\":\"c1\",\"InvocationName\":[\"open mail\",\"mail\"]}]",
                    LastRequest(Constants.CognitionCommand_Cognition_ShortcutUpdate).Content.Content);

                // An empty token with no config is expected to make VSI unavailable, unauthorize
                // the subtitle view and show the unavailable icon.
                Ui(() => VoicePropertyManager.Instance.UpdateVsiProperty("", null, null));
                Assert.False(Manager.IsVSIAvailable);
                Assert.False(Manager.SubtitleViewModelInstance.IsVsiAuthorized);
                Assert.Equal(VSIStatusType.VSIUnavailable, LastIcon());

                // Set before Authorize so the re-authorization sees a paid account, after which
                // the ad renderer is expected not to be ready.
                BalanceManager.Instance.IsPaiedAccount = true;
                Authorize();
                Assert.True(Manager.IsVSIAvailable);
                Assert.True(Manager.SubtitleViewModelInstance.IsVsiAuthorized);
                Assert.Contains("\"ready\":false", AdRendererState());
            }
            finally
            {
                BalanceManager.Instance.IsPaiedAccount = false;
                File.Delete(Paths.CustomCommandsFilename);
            }
        }

        [Fact]
        public void MicrophoneSwitchAndSystemChange()
        {
            Start(null, true);
            var changes = new List<bool>();
            // Kept in a variable so the same delegate can be removed in finally.
            System.Action<bool> record = on => changes.Add(on);
            Manager.MicrophoneStatusChanged += record;
            try
            {
                Ui(() => Manager.SwitchMicrophoneStatus());
                // Switching is expected to send a widget interaction request whose module is the
                // microphone.
                var interaction = (DCCSResponseData)LastRequest(Constants.CognitionCommand_Widget_Interaction).Content.Content;
                Assert.Equal(Constants.WidgetInteractionModule_Microphone, interaction.Module);

                Ui(() => AudioDevices.SetMicrophoneOn(false));
                Assert.False(Manager.IsMicrophoneOn);
                Assert.Equal(VSIStatusType.VSIAvailableMicrophoneMute, LastIcon());

                // With VSI unavailable, turning the microphone back on still updates
                // IsMicrophoneOn. The test expects only one notification in total, false. Neither
                // the switch nor this turn-on adds a notification.
                Ui(() => Manager.IsVSIAvailable = false);
                Ui(() => AudioDevices.SetMicrophoneOn(true));
                Assert.True(Manager.IsMicrophoneOn);
                Assert.Equal(new[] { false }, changes.ToArray());
            }
            finally
            {
                Manager.MicrophoneStatusChanged -= record;
            }
        }

        [Fact]
        public void SettingsAndContextReachTheEngine()
        {
            Start(null, true);

            Ui(() =>
            {
                // Expected to show up as transcripts enabled in the next context update.
                Manager.SettingViewModelInstance.UserExperiencePlan = true;
                Manager.UpdateContextToService("screen", "{\"app\":\"mail\"}");
                // The test expects just one "screen" context request, so this empty context adds
                // none.
                Manager.UpdateContextToService("screen", "");
                Manager.SetAudioDeviceInUse(VoiceSourceType.DefaultMicrophone, "mic-1");
                Manager.QueryAppSettings();
            });

            var context = (CognitionContext)LastRequest(Constants.CognitionCommand_Cognition_ContextUpdate).Content.Content;
            Assert.True(context.UserExperiencePlanSettings.Transcripts);
            Assert.Single(Requests, r => (r.Content?.Content as CustomContext)?.Name == "screen");
            var device = (SetAudioDeviceInUseRequestData)LastRequest(Constants.OthersCommand_SetAudioDeviceInUse).Content.Content;
            Assert.Equal((VoiceSourceType.DefaultMicrophone, "mic-1"), (device.InputType, device.AudioDeviceName));
            // QueryAppSettings is expected to send a property query.
            Assert.True(Requested(Constants.MessageType_Property, Constants.PropertyCommand_Property_Query));
        }

        [Fact]
        public void HotKeyUpdateIsSavedAndNamedInThePanel()
        {
            Start(null, true);

            // The name is expected in the manager, in the config file as a HotKeyName line, and in
            // the panel's hold-place text.
            Ui(() => Manager.UpdateHotKey(new HotKeyData() { Type = HotKeyType.HardwareHotKey, Name = "Fn+V" }));

            Assert.Equal("Fn+V", Manager.HotKey.Name);
            Assert.Contains("HotKeyName=Fn+V", File.ReadAllText(ConfigFile));
            Assert.Contains("Fn+V", Manager.SettingViewModelInstance.VoicePanelHoldPlaceText);
        }

        [Fact]
        public void MonitorPowerPausesAndResumesWakeOnVoice()
        {
            Start(null, true);

            // The display turning off or dimming is expected to take wake-on-voice out of the
            // foreground. Turning the display on is expected to bring it back.
            Ui(() => Manager.OnMonitorPowerEvent(NativeConst.VA_DISPLAY_STATE_OFF));
            Assert.False(VoiceActivationController.Instance.IsForeground);
            Ui(() => Manager.OnMonitorPowerEvent(NativeConst.VA_DISPLAY_STATE_DIMMED));
            Assert.False(VoiceActivationController.Instance.IsForeground);
            Ui(() => Manager.OnMonitorPowerEvent(NativeConst.VA_DISPLAY_STATE_ON));
            Assert.True(VoiceActivationController.Instance.IsForeground);
        }
    }
}
