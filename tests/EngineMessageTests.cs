/*
 * Feeds engine messages into the app through Host.Deliver and checks what each kind triggers:
 * older operation messages, closing operations, cognition commands, skill result actions, speech
 * messages and other commands. Operation builds the raw JSON of an operation message. Skill wraps
 * a SkillResultActionData in a cognition message made by Host.Message. When Deliver is given a
 * reply callback, the test collects each answer and reads its status field. Results are read back
 * from the Requests, ChangeViews and CloseViews records, from the log and from Manager's view
 * models.
 */
using System.Collections.Generic;
using System.IO;
using Evritra.Voice.Common;
using Evritra.Voice.DataModels;
using Evritra.Voice.DataModels.Command;
using Evritra.Voice.DataModels.FDN;
using Evritra.Voice.DataModels.UI;
using Evritra.Voice.Message;
using Evritra.Voice.VoiceSpeechService;
using Newtonsoft.Json.Linq;
using Xunit;
using static Evritra.Voice.VoiceViewModel.Tests.Host;

namespace Evritra.Voice.VoiceViewModel.Tests
{
    [Collection("App")]
    public class EngineMessageTests
    {
        private static string Operation(string command, string service, string action = null, string content = null)
        {
            // Every operation is marked finished with the string "true". Action and content are
            // optional and default to null.
            return new JObject { ["msg"] = "operation", ["command"] = command, ["service"] = service, ["action"] = action, ["content"] = content, ["finish"] = "true" }.ToString();
        }

        private static void Skill(string action, string data, string item = null)
        {
            // The item argument carries extra JSON for actions that need it, such as uninstall.
            Deliver(Host.Message(Constants.MessageType_Cognition, Constants.CognitionCommand_Cognition_SkillResultAction,
                new SkillResultActionData() { ActionName = action, ActionData = data, ActionItem = item }));
        }

        [Fact]
        public void OlderOperationsShowContentOrGoToTheClientModules()
        {
            Start(null, true);
            var answers = new List<string>();

            // A ShowContent operation for weather must open the voice panel in Ball placement and
            // fill it with the content text and the WEATHER service type.
            Deliver(Operation(Constants.OperationCommand_ShowContent, "weather", content: "sunny"), (r, text) => answers.Add(text));
            lock (ChangeViews)
            {
                Assert.Contains(ChangeViews, e => e.ToView == ViewType.VoicePanelView && e.Placement == EM_Placement.Ball);
            }
            Assert.Equal("sunny", Manager.VoicePanelWindowViewModelInstance.Content);
            Assert.Equal(ServiceType.WEATHER, Manager.VoicePanelWindowViewModelInstance.ContentServiceType);

            // Opening translation goes to the Translator view.
            Deliver(Operation("open", "translation", "open"), (r, text) => answers.Add(text));
            Assert.True(Has(ChangeViews, ViewType.Translator));

            Deliver(Operation("open", "calendar", "open"), (r, text) => answers.Add(text));
            // The replies arrive in delivery order, and only the third one, for calendar, is
            // expected to carry status 1.
            Assert.Equal(new[] { 0, 0, 1 }, answers.ConvertAll(a => (int)JObject.Parse(a)["status"]));
        }

        [Fact]
        public void ClosingOperationsCloseTheirOwnWindow()
        {
            Start(null, true);

            // Each close operation must close exactly its own view. Clear between the two keeps
            // the single-entry check valid for the second.
            Deliver(Operation("close", "voiceinput", "close"));
            lock (CloseViews)
            {
                Assert.Equal(ViewType.VoiceInputMothed, Assert.Single(CloseViews).CloseView);
            }

            Clear();
            Deliver(Operation("close", "translation", "close"));
            lock (CloseViews)
            {
                Assert.Equal(ViewType.Translator, Assert.Single(CloseViews).CloseView);
            }
        }

        [Fact]
        public void CognitionMessages()
        {
            Start(null, true);

            // The engine's wakeup message becomes a wakeup request that keeps its CUSTOM_KEYWORD
            // activation type.
            Deliver(Host.Message(Constants.MessageType_Cognition, Constants.CognitionCommand_Cognition_WakeupStart, ACTIVATION_TYPE.CUSTOM_KEYWORD));
            Assert.Contains(Requests, r => r.Command == Constants.CognitionCommand_Cognition_WakeupStart && Equals(r.Content.Content, ACTIVATION_TYPE.CUSTOM_KEYWORD));

            // Of the two hide-panel delays, the test expects 0.2 to reach CloseViews as 1.0 and
            // 3.0 to pass unchanged. It also expects the panel to be left waiting to close.
            Deliver(Host.Message(Constants.MessageType_Cognition, Constants.CognitionCommand_Cognition_HidePanel, 0.2));
            Deliver(Host.Message(Constants.MessageType_Cognition, Constants.CognitionCommand_Cognition_HidePanel, 3.0));
            Assert.True(Manager.VoicePanelWindowViewModelInstance.WaitingForCloseWindow);
            lock (CloseViews)
            {
                Assert.Equal(new object[] { 1.0, 3.0 }, CloseViews.ConvertAll(e => e.Data));
            }

            // A status with ErrorCode 0 must not show ShowOOBE, but ErrorCode_AuthIDFailed must.
            Deliver(Host.Message(Constants.MessageType_Cognition, Constants.CognitionCommand_Cognition_EngineStatus, new CognitionStatusContent() { ErrorCode = 0 }));
            Assert.False(Has(MainWindowEventType.ShowOOBE));
            Deliver(Host.Message(Constants.MessageType_Cognition, Constants.CognitionCommand_Cognition_EngineStatus, new CognitionStatusContent() { ErrorCode = MessageAssembler.ErrorCode_AuthIDFailed }));
            Assert.True(Has(MainWindowEventType.ShowOOBE));
        }

        [Fact]
        public void SkillResultActions()
        {
            Start(null, true);

            // The uninstall item's AppName and AppId must appear in the logged uninstall call.
            Skill(Constants.SkillResultAction_Application_Uninstall, "x", "{\"AppName\":\"Paint\",\"AppId\":\"paint\"}");
            // Voiceinput activate opens the view for TRUE despite its case and closes it for no,
            // so both a view change and a close of VoiceInputMothed are expected.
            Skill(Constants.SkillResultAction_Voiceinput_Activate, "TRUE");
            Skill(Constants.SkillResultAction_Voiceinput_Activate, "no");
            Skill(Constants.SkillResultAction_Subtitle_Activate, "true");
            Skill(Constants.SkillResultAction_Translation_Activate, "true");
            Skill(Constants.SkillResultAction_Launch_CustomCommands, null);
            // The search text must reach the browser as a Bing query, with the space escaped as
            // %20.
            Skill(Constants.SkillResultAction_Search_Action, "rain today");
            Assert.True(Logged("AppUninstaller.Uninstall: name=Paint, id=paint"));
            Assert.True(Has(ChangeViews, ViewType.VoiceInputMothed));
            lock (CloseViews)
            {
                Assert.Contains(CloseViews, e => e.CloseView == ViewType.VoiceInputMothed);
            }
            Assert.True(Has(ChangeViews, ViewType.Subtitle));
            Assert.True(Has(ChangeViews, ViewType.Translator));
            Assert.True(Has(ChangeViews, ViewType.CustomCommands));
            Assert.True(Logged("WebBrowser.Open: https://www.bing.com/search?q=rain%20today"));

            var panel = Manager.VoicePanelWindowViewModelInstance;
            // The widget, music prompt and local link actions each set the panel's service type
            // and content together.
            Skill(Constants.SkillResultAction_Only_Widget, "widget");
            Assert.Equal((ServiceType.ADDWIDGET, "widget"), (panel.ContentServiceType, panel.Content));
            Skill(Constants.SkillResultAction_Music_Prompt, "song");
            Assert.Equal((ServiceType.MUSICKUGOU, "song"), (panel.ContentServiceType, panel.Content));
            Skill(Constants.SkillResultAction_LocalLink_Action, "link");
            Assert.Equal((ServiceType.LOCALLINKDIALOG, "link"), (panel.ContentServiceType, panel.Content));
            // An empty widget payload leaves the previous content, link, in place.
            Skill(Constants.SkillResultAction_Only_Widget, "");
            Assert.Equal("link", panel.Content);
        }

        [Fact]
        public void SpeechMessagesGoToTheSpeechService()
        {
            Start(null, true);
            var subtitles = new List<SpeechServiceEventType>();
            var voiceInput = new List<SpeechServiceEventType>();
            // Handlers on the speech service singleton record which events reach the subtitle and
            // voice-input listeners.
            SpeechServiceManager.Instance.SpeechSubtitleEvent += (s, e) => subtitles.Add(e.Type);
            SpeechServiceManager.Instance.SpeechVoiceinputEvent += (s, e) => voiceInput.Add(e.Type);

            // Started and Stopped only change TranslationStatus and raise no recorded event.
            Deliver(Host.Message(Constants.MessageType_Translation, Constants.SpeechCommand_Started));
            Assert.Equal(SpeechServiceStatus.Started, SpeechServiceManager.Instance.TranslationStatus);
            Deliver(Host.Message(Constants.MessageType_Translation, Constants.SpeechCommand_Stopped));
            Assert.Equal(SpeechServiceStatus.Stopped, SpeechServiceManager.Instance.TranslationStatus);
            // Alarm on subtitle comes out as TrialFinished and Data on voice input as DictateData.
            // The unknown command must raise nothing, which Assert.Single checks.
            Deliver(Host.Message(Constants.MessageType_Subtitle, Constants.SpeechCommand_Alarm));
            Deliver(Host.Message(Constants.MessageType_VoiceInput, Constants.SpeechCommand_Data));
            Deliver(Host.Message(Constants.MessageType_VoiceInput, "unknown"));

            Assert.Equal(SpeechServiceEventType.TrialFinished, Assert.Single(subtitles));
            Assert.Equal(SpeechServiceEventType.DictateData, Assert.Single(voiceInput));
        }

        [Fact]
        public void OtherEngineMessages()
        {
            Start(null, true);

            // A camera meeting flag of true opens the Translator and also sends a translation
            // Start request.
            Deliver(Host.Message(Constants.MessageType_Others, Constants.OthersCommand_CameraMeeting, true));
            Assert.True(Has(ChangeViews, ViewType.Translator));
            Assert.True(Requested(Constants.MessageType_Translation, Constants.SpeechCommand_Start));

            // The VSI control content is a JSON string, and its voice_session_active event sets
            // IsVoiceSessionActive.
            Deliver(Host.Message(Constants.MessageType_Others, Constants.OthersCommand_Use_EngineAI_Control_VSI, "{\"event\":\"voice_session_active\"}"));
            Assert.True(Manager.IsVoiceSessionActive);

            // Feature usage and panel status queries are passed on as window events.
            Deliver(Host.Message(Constants.MessageType_Others, Constants.OthersCommand_Register_VoiceFeatureUsage, new VoiceFeatureUsage() { FeatureName = "weather" }));
            Assert.True(Has(MainWindowEventType.RegisterVoiceFeatureUsageWithFDN));

            Deliver(Host.Message(Constants.MessageType_Others, Constants.OthersCommand_Cognition_QueryVoicePanelStatus));
            Assert.True(Has(MainWindowEventType.QueryVoicePanelStatus));
        }
    }
}
