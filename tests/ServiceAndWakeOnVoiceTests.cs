/*
 * Covers the link to the service and to the voice activation driver: service registration and
 * disconnect, channel messages, messages sent to the service, and driver events raised through
 * VoiceActivationController. FromService serializes a Host message to JSON and hands it to
 * ProcessChannelMessage. LastHotKey reads the HotKeyData of the latest TryToRefreshHotKey event,
 * and Driver raises an activation event through Ui. Results are read back from requests, the log,
 * window events, ChannelClient's sent messages and the controllers' state.
 */
using Evritra.Voice.Common;
using Evritra.Voice.DataModels;
using Evritra.Voice.DataModels.UI;
using Evritra.Voice.Message;
using Evritra.Voice.VoiceEngine;
using MvaActivation.Win32;
using Newtonsoft.Json;
using Xunit;
using static Evritra.Voice.VoiceViewModel.Tests.Host;

namespace Evritra.Voice.VoiceViewModel.Tests
{
    [Collection("App")]
    public class ServiceAndWakeOnVoiceTests
    {
        private static void FromService(string command, object content)
        {
            var message = JsonConvert.SerializeObject(Host.Message(Constants.MessageType_Others, command, content));
            Ui(() => Manager.ProcessChannelMessage(message, 1));
        }

        private static HotKeyData LastHotKey()
        {
            lock (MainWindowEvents)
            {
                // FindLast picks the most recent refresh, so the check sees the hot key offered by
                // the last call.
                return (HotKeyData)MainWindowEvents.FindLast(e => e.Type == MainWindowEventType.TryToRefreshHotKey).Args;
            }
        }

        private static void Driver(ActivationEventType type, object args)
        {
            Ui(() => VoiceActivationController.Instance.RaiseActivationEvent(type, args));
        }

        [Fact]
        public void ServiceRegistrationAndDisconnectChooseTheHotKey()
        {
            Start(null, true);

            // A registration naming a hardware key reports enabled and offers a HardwareHotKey
            // named Fn+Space.
            var enabled = Ui(() => Manager.ProcessRegisteredEvent(new RegisterResultData()
            {
                LVAWinServiceConfigInfoData = new LVAWinServiceConfigInfoData() { HWHotKeyName = "Fn+Space" }
            }));
            Assert.True(enabled);
            Assert.Equal((HotKeyType.HardwareHotKey, "Fn+Space"), (LastHotKey().Type, LastHotKey().Name));

            // A ServiceStopped disconnect then switches the offered key to SoftwareHotKey.
            Ui(() => Manager.ProcessDisconnectEvent(ChannelDisconnectEventType.ServiceStopped));
            Assert.Equal(HotKeyType.SoftwareHotKey, LastHotKey().Type);
        }

        [Fact]
        public void ServiceChannelMessages()
        {
            Start(null, true, "FnsOpen=Subtitle");
            // With a hardware key current and FnsOpen=Subtitle, the service's FnkeyEvent opens
            // Subtitle.
            Ui(() => Manager.HotKey = new HotKeyData() { Type = HotKeyType.HardwareHotKey });

            FromService(Constants.OthersCommand_FnkeyEvent, null);
            Assert.True(Has(ChangeViews, ViewType.Subtitle));

            FromService(Constants.OthersCommand_AIChip_DeviceControl, true);
            Assert.True(Manager.SettingViewModelInstance.AIChipEnable);

            // A voice_session_deactive event clears IsVoiceSessionActive and leaves the activation
            // controller active.
            FromService(Constants.OthersCommand_Use_EngineAI_Control_VSI, "{\"event\":\"voice_session_deactive\"}");
            Assert.False(Manager.IsVoiceSessionActive);
            Assert.True(VoiceActivationController.Instance.IsActive);

            // Text that is not JSON must be accepted without throwing, and the test passes only if
            // no exception escapes.
            Ui(() => Manager.ProcessChannelMessage("not json", 2));
        }

        [Fact]
        public void MessagesAndVsiControlRequestsAreSentToTheService()
        {
            Start(null, true);
            // Only the growth of SentMessages is checked, since Start may already have sent
            // messages.
            var count = ChannelClient.Instance.SentMessages.Count;

            // A null message and an empty VSI request both return false, so only two of the four
            // calls add a message. The last added message carries the VSI control command.
            Assert.True(Manager.SendMessageToWinService(new ClientMessage() { Msg = Constants.MessageType_Others, Command = "ping" }));
            Assert.False(Manager.SendMessageToWinService(null));
            Assert.True(Manager.SendVsiControlRequestToService("{\"event\":\"e\"}"));
            Assert.False(Manager.SendVsiControlRequestToService(""));

            var sent = ChannelClient.Instance.SentMessages;
            Assert.Equal(count + 2, sent.Count);
            Assert.Contains(Constants.OthersCommand_Use_EngineAI_Control_VSI, sent[sent.Count - 1]);
        }

        [Fact]
        public void VoiceSessionRequestsWakeUpAndTrackTheKeywordByCode()
        {
            Start(null, true);

            // Codes 102 and 7 each give an OVERSEA wakeup, and the customized request gives
            // CUSTOM_KEYWORD. The two log lines show that one code names its keyword and vendor,
            // while the other is logged as other, unknown.
            Driver(ActivationEventType.VoiceSessionRequest, 102);
            Driver(ActivationEventType.VoiceSessionRequest, 7);
            Driver(ActivationEventType.VoiceSessionRequestCustomized, null);

            Assert.Equal(2, Requests.FindAll(r => Equals(r.Content?.Content, ACTIVATION_TYPE.OVERSEA)).Count);
            Assert.Contains(Requests, r => Equals(r.Content?.Content, ACTIVATION_TYPE.CUSTOM_KEYWORD));
            Assert.True(Logged("LVALudp.VoiceService_WoV: xiaolexiaole, AISPEECH"));
            Assert.True(Logged("LVALudp.VoiceService_WoV: other, unknown"));
        }

        [Fact]
        public void DriverSettingsReachTheServiceAndTheSettings()
        {
            Start(null, true);

            // VoiceSettingUpdated copies the controller's Wov flag into the settings toggle.
            Ui(() => VoiceActivationController.Instance.IsWovEnabled = true);
            Driver(ActivationEventType.VoiceSettingUpdated, null);
            Assert.True(Manager.SettingViewModelInstance.IsWakeUpByVoiceOn);

            // SetActivation sends an activation_setting message to the service.
            Driver(ActivationEventType.SetActivation, 3);
            Assert.Contains("activation_setting", ChannelClient.Instance.SentMessages.FindLast(m => true));

            // SetHwKeyword stores 2 but ignores -1, keeping the earlier value.
            Driver(ActivationEventType.SetHwKeyword, 2);
            Assert.Equal(2, VoiceActivationController.Instance.HwKeyword);
            Driver(ActivationEventType.SetHwKeyword, -1);
            Assert.Equal(2, VoiceActivationController.Instance.HwKeyword);
        }

        [Fact]
        public void DriverAudioAndVsiControlRequests()
        {
            Start(null, true);
            var bytes = VoiceRecognizeController.Instance.SampleBytes;

            // Audio raised while active adds its length to the recognizer's count, so 16 bytes in
            // means 16 more counted.
            Ui(() => VoiceActivationController.Instance.RaiseAudioData(ActivationStatus.Active, new byte[16]));
            Assert.Equal(bytes + 16, VoiceRecognizeController.Instance.SampleBytes);

            // voice_session_active marks the session active and deactivates the controller, the
            // reverse of the deactive case.
            Deliver(Host.Message(Constants.MessageType_Others, Constants.OthersCommand_Use_EngineAI_Control_VSI, "{\"event\":\"voice_session_active\"}"));
            Assert.True(Manager.IsVoiceSessionActive);
            Assert.False(VoiceActivationController.Instance.IsActive);

            // start_capture starts recognition.
            Deliver(Host.Message(Constants.MessageType_Others, Constants.OthersCommand_Use_EngineAI_Control_VSI, "{\"event\":\"start_capture\"}"));
            Assert.True(VoiceRecognizeController.Instance.IsRecognizing);
            // After UninitActivation, a second start_capture ends recognition, which is awaited
            // with WaitUntil rather than checked at once.
            Ui(() => VoiceActivationController.Instance.UninitActivation());
            Deliver(Host.Message(Constants.MessageType_Others, Constants.OthersCommand_Use_EngineAI_Control_VSI, "{\"event\":\"start_capture\"}"));
            WaitUntil(() => !VoiceRecognizeController.Instance.IsRecognizing);
        }
    }
}
