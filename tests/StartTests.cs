/*
 * Checks start-up behaviour for each config state: a half-finished set-up, silent starts that
 * count towards a reminder, finishing set-up and then starting again, and a start that is already
 * set up. Each test starts the host with an optional start argument, the set-up flag and extra
 * config lines. It then inspects the recorded main-window events and dialogs, the text of the
 * config file, and state held by the engine-side singletons.
 */
using System.IO;
using System.Linq;
using Evritra.Voice.Common;
using Evritra.Voice.DataModels.UI;
using Evritra.Voice.VoiceEngine;
using Evritra.Voice.VoiceViewModel.EvritraID;
using MvaActivation.Win32;
using Xunit;
using static Evritra.Voice.VoiceViewModel.Tests.Host;

namespace Evritra.Voice.VoiceViewModel.Tests
{
    [Collection("App")]
    public class StartTests
    {
        /// <summary>
        /// Reads ConfigFile again on every access, so each check sees what was last written to
        /// disk.
        /// </summary>
        private static string Config => File.ReadAllText(ConfigFile);

        [Fact]
        public void FirstStartClearsTheHalfSetUpAndShowsSetUp()
        {
            // Language and EndPoint without the set-up flag count as half set up: both keys must
            // be removed and the set-up window shown.
            Start(null, false, "Language=en-US", "EndPoint=cn");

            Assert.True(Has(MainWindowEventType.TryToRefreshHotKey));
            Assert.True(Has(MainWindowEventType.ShowNotifyIcon));
            Assert.True(Has(MainWindowEventType.ShowOOBE));
            Assert.DoesNotContain("Language=", Config);
            Assert.DoesNotContain("EndPoint=", Config);
        }

        [Fact]
        public void SilentStartRemindsAtAListedCount()
        {
            // Reminder counts are 2 and 4 and the current count is 1; the silent start raises the
            // count to 2, which is in the list, so the confirm dialog for set-up appears and the
            // set-up window does not.
            Start("lva:silent", false, "IntervalCheck=2,4", "TimeValue=50", "CurrentTime=1");

            Assert.False(Has(MainWindowEventType.ShowOOBE));
            WaitUntil(() => Has(Dialogs, ViewType.OpenOOBEConfirm));
            Assert.Contains("CurrentTime=2", Config);
        }

        [Fact]
        public void SilentStartWritesTheReminderDefaultsAndAnUnlistedCountShowsNothing()
        {
            // With no reminder keys present, a silent start writes the defaults: counts
            // 2,4,7,14,30, a TimeValue of 3600000 and a count of 0.
            Start("lva:silent");
            Assert.Contains("IntervalCheck=2,4,7,14,30", Config);
            Assert.Contains("TimeValue=3600000", Config);
            Assert.Contains("CurrentTime=0", Config);

            // From a count of 2 the next is 3, which is not in the list, so after the count is
            // written and everything settles, no confirm dialog has appeared.
            Start("lva:silent", false, "IntervalCheck=2,4", "TimeValue=50", "CurrentTime=2");
            WaitUntil(() => Config.Contains("CurrentTime=3"));
            Settle();
            Assert.False(Has(Dialogs, ViewType.OpenOOBEConfirm));
        }

        [Fact]
        public void FinishingSetUpLeadsTheNextStartToTheEnabledPath()
        {
            Start();
            Ui(() =>
            {
                Manager.HotKey = new HotKeyData() { Type = HotKeyType.SoftwareHotKey, Name = "Win+Alt+V" };
                // Finishing set-up with fr-FR and us switches the UI culture, writes the set-up
                // flag and language to config, and puts the hot key set above into the settings
                // hold-place text.
                Manager.UpdateOOBEInfo(true, "fr-FR", "us");
            });

            Assert.Equal("fr-FR", CultureInfoManager.CurrentUICulture.Name);
            Assert.Contains("Win+Alt+V", Manager.SettingViewModelInstance.VoicePanelHoldPlaceText);
            Assert.Contains("enable_0303175=true", Config);
            Assert.Contains("Language=fr-FR", Config);

            // Clearing the records, then tearing the manager down and initialising it again, acts
            // as the next start; WaitForEngine is called before anything is checked.
            Clear();
            Ui(() =>
            {
                Manager.UnInitial();
                Manager.Initial(null);
            });
            WaitForEngine();
            Assert.False(Has(MainWindowEventType.ShowOOBE));
            // The next start must skip set-up and hand the saved language to the request agent.
            Assert.Equal("fr-FR", CuiRequestAgent.Language);
        }

        [Fact]
        public void StartWhenSetUpAuthorizesAndTellsTheEngineWithTheSavedSettings()
        {
            // en-US and us are not among the extra lines, so they come with the set-up flag;
            // UserExperiencePlan=true must reach the context update as transcripts enabled.
            Start(null, true, "UserExperiencePlan=true");

            Assert.Equal("en-US", CuiRequestAgent.Language);
            Assert.Equal("us", CuiRequestAgent.Endpoint);
            Assert.NotNull(EvritraIDManager.Instance.GetEvritraIDData());
            Assert.True(VoiceActivationController.Instance.IsInited);
            lock (MainWindowEvents)
            {
                // The notify icon switches to the available state once authorised.
                Assert.Contains(MainWindowEvents, e => e.Type == MainWindowEventType.ChangeNotifyIcon && (VSIStatusType)e.Args == VSIStatusType.VSIAvailable);
            }
            var context = Requests.Find(r => r.Msg == Constants.MessageType_Context && r.Command == Constants.CognitionCommand_Cognition_ContextUpdate);
            Assert.True(((DataModels.CognitionContext)context.Content.Content).UserExperiencePlanSettings.Transcripts);
            // A separate custom context update must carry the ad renderer state name.
            Assert.Contains(Requests, r => r.Command == Constants.CognitionCommand_Custom_ContextUpdate
                && ((DataModels.CustomContext)r.Content.Content).Name == Constants.CognitionCommand_Cognition_ContextUpdate_AdRendererState);
            Assert.True(Requested(Constants.MessageType_CognitionShortcut, Constants.CognitionCommand_Cognition_ShortcutUpdate));
            Assert.True(Manager.SubtitleViewModelInstance.IsVsiAuthorized);
        }
    }
}
