/*
 * Drives the voice manager on the UI thread and checks what it passes on: engine requests recorded
 * in Requests, main-window events, and view change and close events. Each test first calls Start,
 * either with the set-up flag true for the enabled path or with no arguments for the path that is
 * not yet set up. It then makes its calls inside Ui and asserts on the recorded lists afterwards.
 * Where a test enumerates ChangeViews, CloseViews or MainWindowEvents directly, it locks the list
 * first. The App collection attribute makes xUnit run these tests one at a time with the other App
 * test classes.
 */
using System.Windows;
using Evritra.Voice.Common;
using Evritra.Voice.DataModels.UI;
using Evritra.Voice.VoiceSpeechService;
using Xunit;
using static Evritra.Voice.VoiceViewModel.Tests.Host;

namespace Evritra.Voice.VoiceViewModel.Tests
{
    [Collection("App")]
    public class SessionAndWindowTests
    {
        /// <summary>
        /// Counts the recorded requests whose command matches exactly, so repeated sends show up;
        /// for example, two wakeups give 2 where Contains would only say yes.
        /// </summary>
        private static int Count(string command) => Requests.FindAll(r => r.Command == command).Count;

        [Fact]
        public void VoiceSessionCallsReachTheEngine()
        {
            // The set-up flag makes the manager take the enabled path, so calls reach the engine
            // instead of bringing up the set-up window.
            Start(null, true);

            Ui(() =>
            {
                // Across the whole sequence the assertions expect exactly two WakeupStart and two
                // WakeupStop requests, one Cancel and one TextSpeechStop; the test does not pin
                // which call sends which.
                Manager.Wakeup(true, ACTIVATION_TYPE.VOICE_KEY);
                Manager.Wakeup(false);
                Manager.TextRecognize("weather");
                Manager.TextSpeechStart("hello");
                Manager.TextSpeechStop();
                Manager.OnClosePanelRequest();
                Manager.VoicePenLongPress();
                Manager.VoicePenLongPressRelease();
                Manager.VoicePenDoubleClick();
            });

            Assert.Equal(2, Count(Constants.CognitionCommand_Cognition_WakeupStart));
            Assert.Equal(2, Count(Constants.CognitionCommand_Cognition_WakeupStop));
            // The request content carries the raw text, so the cast to string compares exactly the
            // text that was passed in.
            Assert.Contains(Requests, r => r.Command == Constants.CognitionCommand_Cognition_TextRecognize && (string)r.Content.Content == "weather");
            Assert.Contains(Requests, r => r.Command == Constants.CognitionCommand_Cognition_TextSpeechStart && (string)r.Content.Content == "hello");
            Assert.Equal(1, Count(Constants.CognitionCommand_Cognition_TextSpeechStop));
            Assert.Equal(1, Count(Constants.CognitionCommand_Cognition_Cancel));
            // The double click goes out as a main-window event and not as an engine request.
            Assert.True(Has(MainWindowEventType.VoicePenDoubleClick));
        }

        [Fact]
        public void EmptyTextIsNotSentAndWakeupWithoutSetUpShowsSetUp()
        {
            Start(null, true);
            Ui(() =>
            {
                // Empty and null text must produce no request at all, so both counts below are
                // zero.
                Manager.TextRecognize("");
                Manager.TextSpeechStart(null);
            });
            Assert.Equal(0, Count(Constants.CognitionCommand_Cognition_TextRecognize));
            Assert.Equal(0, Count(Constants.CognitionCommand_Cognition_TextSpeechStart));

            // Starting again without the set-up flag and clearing the records means the checks
            // below concern only this wakeup.
            Start();
            Clear();
            Ui(() => Manager.Wakeup(true));
            // Without set-up, a wakeup shows the set-up window and sends no WakeupStart.
            Assert.True(Has(MainWindowEventType.ShowOOBE));
            Assert.Equal(0, Count(Constants.CognitionCommand_Cognition_WakeupStart));
        }

        [Fact]
        public void FeatureWindowsAreRequested()
        {
            Start(null, true);
            // A plain window acts as the owner for the calls that take one.
            var owner = new Window();

            Ui(() =>
            {
                Manager.ActivateTranslator(true);
                Manager.ActivateSubtitle();
                Manager.ActivateAudioTranslation();
                Manager.ActivateSetting(ViewType.None, ViewType.SoundSetting);
                Manager.ShowStoreProduct();
                Manager.LaunchCustomCommands("cmd");
                Manager.ShowCustomizedTriggerWindow(owner);
                Manager.ShowAccountInfoWindow(owner);
                Manager.ShowSourceLibaraiesWindow();
                Manager.ShowActivationCodeWindow(owner);
                Manager.ShowRatingPromptWindow();
                Manager.DeactivateSetting();
                Manager.CloseActivationCodeWindow();
            });

            // Each feature call must have asked for its own view; the view name is the failure
            // message, so a missing view is named in the failure.
            foreach (var view in new[] { ViewType.Translator, ViewType.Subtitle, ViewType.AudioTranslation, ViewType.SettingView, ViewType.StoreProduct,
                ViewType.CustomCommands, ViewType.CustomizedTrigger, ViewType.AccountInfo, ViewType.SourceLibrary, ViewType.ActivationCode, ViewType.RatingPrompt })
            {
                Assert.True(Has(ChangeViews, view), view.ToString());
            }
            // Activating the translator also sends a translation start request.
            Assert.True(Requested(Constants.MessageType_Translation, Constants.SpeechCommand_Start));
            // DeactivateSetting and CloseActivationCodeWindow must each record a close event for
            // their view.
            lock (CloseViews)
            {
                Assert.Contains(CloseViews, e => e.CloseView == ViewType.SettingView);
                Assert.Contains(CloseViews, e => e.CloseView == ViewType.ActivationCode);
            }
        }

        [Fact]
        public void TranslatorStartsAndStopsAndVoiceInputSaysTranslationRuns()
        {
            Start(null, true);

            Ui(() => Manager.ActivateTranslator(true));
            // Translation status changes asynchronously, so the test polls for Started before it
            // reads the request.
            WaitUntil(() => SpeechServiceManager.Instance.TranslationStatus == SpeechServiceStatus.Started);
            // Reads the language pair from the first translation start request; here both sides
            // are english.
            var language = ((SpeechStartRequest)Requests.Find(r => r.Msg == Constants.MessageType_Translation).Content.Content).Language;
            Assert.Equal(("english", "english"), (language.FromLanguage, language.ToLanguage));
            // Voice input opened while the translator runs must be recorded as a change from
            // Translator to the voice input view.
            Ui(() => Manager.ActivateVoiceInput());
            lock (ChangeViews)
            {
                Assert.Contains(ChangeViews, e => e.ToView == ViewType.VoiceInputMothed && e.FromView == ViewType.Translator);
            }

            Ui(() => Manager.DeactivateTranslator());
            // Stopping is asynchronous too; the close event for Translator is checked only after
            // the status reads Stopped.
            WaitUntil(() => SpeechServiceManager.Instance.TranslationStatus == SpeechServiceStatus.Stopped);
            lock (CloseViews)
            {
                Assert.Contains(CloseViews, e => e.CloseView == ViewType.Translator);
            }
        }

        [Fact]
        public void FeatureWindowsShowSetUpWhileVoiceIsNotEnabled()
        {
            // Not set up, and with the records cleared, so only these four calls are counted.
            Start();
            Clear();

            Ui(() =>
            {
                Manager.ActivateTranslator();
                Manager.ActivateSubtitle();
                Manager.ActivateVoiceInput();
                Manager.ActivateSetting(ViewType.None, ViewType.None);
            });

            lock (MainWindowEvents)
            {
                // Each of the four activations shows the set-up window once, and none of them
                // changes view.
                Assert.Equal(4, MainWindowEvents.FindAll(e => e.Type == MainWindowEventType.ShowOOBE).Count);
            }
            Assert.Empty(ChangeViews);
        }
    }
}
