/*
 * Checks how a hot key opens a feature. A hardware key arrives as the FnKey command-line argument
 * and a software key through ProcessSoftwareHotKeyEvent, while the FnsOpen setting decides what
 * opens. StartWithHotKey starts the app with the given settings entries and then sets
 * Manager.HotKey, so each test fixes which kind of key is current.
 */
using Evritra.Voice.Common;
using Evritra.Voice.DataModels.UI;
using Xunit;
using static Evritra.Voice.VoiceViewModel.Tests.Host;

namespace Evritra.Voice.VoiceViewModel.Tests
{
    [Collection("App")]
    public class HotKeyTests
    {
        private static void StartWithHotKey(HotKeyType type, params string[] config)
        {
            Start(null, true, config);
            Ui(() => Manager.HotKey = new HotKeyData() { Type = type, Name = "key" });
        }

        [Fact]
        public void FnKeyOpensTheFeatureFromSettings()
        {
            // With a hardware key current, FnsOpen=Subtitle makes the FnKey argument open
            // Subtitle.
            StartWithHotKey(HotKeyType.HardwareHotKey, "FnsOpen=Subtitle");

            Ui(() => Manager.ParseCommandLineArg(Constants.CommandLine_LvaFnKey));

            Assert.True(Has(ChangeViews, ViewType.Subtitle));
        }

        [Fact]
        public void HotKeyWithoutSettingWakesTheAssistantAndSavesIt()
        {
            StartWithHotKey(HotKeyType.SoftwareHotKey);

            Ui(() => Manager.ProcessSoftwareHotKeyEvent());

            // With no FnsOpen entry, the key wakes the assistant with VOICE_KEY. Rereading the
            // settings with InitSettings shows the voice-assistant value was written back.
            Assert.Contains(Requests, r => r.Command == Constants.CognitionCommand_Cognition_WakeupStart && Equals(r.Content.Content, ACTIVATION_TYPE.VOICE_KEY));
            Ui(() => Manager.InitSettings());
            Assert.Equal(Constants.SettingConfig_Setting_FnsOpenValue_VoiceAssistant, Manager.SettingViewModelInstance.CurrentHotKeyItem.Item1);
        }

        [Fact]
        public void HotKeyWaitsUntilVsiIsAvailable()
        {
            StartWithHotKey(HotKeyType.SoftwareHotKey, "FnsOpen=Translator");
            // With IsVSIAvailable off the press is held, and Authorize later releases it to open
            // the Translator.
            Ui(() => Manager.IsVSIAvailable = false);

            Ui(() => Manager.ProcessSoftwareHotKeyEvent());
            Assert.False(Has(ChangeViews, ViewType.Translator));

            Authorize();
            Assert.True(Has(ChangeViews, ViewType.Translator));
        }

        [Fact]
        public void HotKeyIsIgnoredWhenUncheckedOrOfTheOtherType()
        {
            // HotKeyOpen=false turns the key off, so the Translator must not open.
            StartWithHotKey(HotKeyType.SoftwareHotKey, "FnsOpen=Translator", "HotKeyOpen=false");
            Ui(() => Manager.ProcessSoftwareHotKeyEvent());
            Assert.False(Has(ChangeViews, ViewType.Translator));

            // The app is started again with a software key. The FnKey argument belongs to hardware
            // keys, so it is ignored here.
            StartWithHotKey(HotKeyType.SoftwareHotKey, "FnsOpen=Translator");
            Ui(() => Manager.ParseCommandLineArg(Constants.CommandLine_LvaFnKey));
            Assert.False(Has(ChangeViews, ViewType.Translator));
        }
    }
}
