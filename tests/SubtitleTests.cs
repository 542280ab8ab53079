/*
 * Exercises the subtitle window's view model against engine messages that the tests deliver.
 * Subtitles holds the shared steps. Open starts an already set-up host and loads a new view model.
 * Run and Stop press the start-stop command and wait for the state shown to the user. Say delivers
 * one subtitle data message, and Starts picks out the start requests that target this window's
 * recording path. The tests then check the displayed text, which sentences are kept, the notices
 * raised by engine codes and device changes, and which files remain after closing. The static
 * constructor hooks the speech service the first time Subtitles is used, so each start request
 * with an audio path gets its file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using Evritra.Voice.Common;
using Evritra.Voice.DataModels.UI;
using Evritra.Voice.VoiceEngine;
using Evritra.Voice.VoiceEngine.Setting;
using Evritra.Voice.VoiceSpeechService;
using Evritra.Voice.VoiceViewModel.ViewModel.Subtitle;
using Evritra.Voice.VoiceViewModel.ViewModel.Transcribe;
using Xunit;
using static Evritra.Voice.Common.Constants;
using static Evritra.Voice.Localization.PresenterDisplay.StringResources;
using static Evritra.Voice.VoiceViewModel.Tests.Host;
using static Evritra.Voice.VoiceViewModel.Tests.Subtitles;
using static Evritra.Voice.VoiceViewModel.ViewModel.Transcribe.SpeechEngineStateEnum;

namespace Evritra.Voice.VoiceViewModel.Tests
{
    internal static class Subtitles
    {
        /// <summary>
        /// The engine records each session to its audio path; its stand-in has no audio, so the
        /// tests make the empty recording.
        /// </summary>
        static Subtitles()
        {
            // OpenOrCreate followed by an immediate Dispose creates the file empty if it is absent
            // and leaves an existing one unchanged; FileShare.ReadWrite lets it open while another
            // handle is writing.
            SpeechServiceManager.Instance.SendMessageToServiceEvent += (sender, message) =>
            {
                if (message.Content?.Content is SpeechStartRequest request && request.AudioFilePath != null)
                {
                    new FileStream(request.AudioFilePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite).Dispose();
                }
            };
        }

        public static SubtitleViewModel Open(bool authorize = true, params string[] config)
        {
            // Subtitle sessions need the set-up start; passing authorize false leaves the window
            // unauthorised, so a test can check refusal before it calls Authorize.
            Start(setUp: true, config: config);
            // Earlier windows follow the engine too; those without a session path write here.
            Directory.SetCurrentDirectory(Folder);
            // The view model is created and loaded on the UI thread, like every other call the
            // tests make into it.
            var window = Ui(() => new SubtitleViewModel());
            Ui(window.LoadData);
            if (authorize)
            {
                Authorize();
            }
            return window;
        }

        public static void Run(SubtitleViewModel window, Action alongside = null)
        {
            Ui(() =>
            {
                // The command and any alongside action run in the same UI-thread turn, so
                // alongside observes the window right after the press, before Reach waits for
                // Started.
                window.StartStopCommand.Execute(null);
                alongside?.Invoke();
            });
            Reach(window, Started);
        }

        public static void Stop(SubtitleViewModel window)
        {
            Execute(window.StartStopCommand);
            Reach(window, Ready);
        }

        /// <summary>
        /// Polls through WaitUntil until the state shown to the user equals the one asked for.
        /// </summary>
        public static void Reach(SubtitleViewModel window, SpeechEngineStateEnum state) => WaitUntil(() => window.EngineStateForUser == state);

        public static void Execute(System.Windows.Input.ICommand command) => Ui(() => command.Execute(null));

        public static object Engine(string command, string errorCode = null)
        {
            // Builds a subtitle-type engine message that carries only an error code, used for the
            // started, stopped and alarm commands.
            return Host.Message(MessageType_Subtitle, command, new ServiceSubtitleEventArgs() { ErrorCode = errorCode });
        }

        /// <summary>
        /// sequence is sent as a string; within a sentence a higher sequence is a newer update, and
        /// isEnd marks the sentence as finished.
        /// </summary>
        public static void Say(string sentence, int sequence, string source, string target, bool isEnd = false)
        {
            Deliver(Host.Message(MessageType_Subtitle, SpeechCommand_Data, new ServiceSubtitleEventArgs()
            {
                SentenceId = sentence, SequenceID = sequence.ToString(), SourceText = source, TargetText = target, IsEnd = isEnd
            }));
        }

        public static List<SpeechStartRequest> Starts(SubtitleViewModel window)
        {
            // Start requests are matched by their audio path, the save path plus .wav.tmp, so only
            // requests for this window's recording are counted.
            var path = window.SubConfigInstance.SavePath + ".wav.tmp";
            return Requests.Select(r => r.Content?.Content as SpeechStartRequest).Where(r => r?.AudioFilePath == path).ToList();
        }

        /// <summary>
        /// Says this; each target text shown between turns of the UI thread, up to the final one.
        /// </summary>
        public static string[] Shown(SubtitleViewModel window, Action say, string final)
        {
            // look records TargetText each time it differs from the last recorded value, and
            // queues itself again until the final text shows or 10 s pass; this catches each
            // intermediate text between dispatcher turns.
            var values = new List<string>();
            var display = window.DisplayTranslateItem;
            var end = DateTime.Now.AddSeconds(10);
            Action look = null;
            look = () =>
            {
                if (display.TargetText != values.LastOrDefault())
                {
                    values.Add(display.TargetText);
                }
                if (display.TargetText != final && DateTime.Now < end)
                {
                    // Dispatcher.CurrentDispatcher is the UI dispatcher here because look only
                    // ever runs on the UI thread.
                    Dispatcher.CurrentDispatcher.BeginInvoke(look);
                }
            };
            Ui(() =>
            {
                // say and the first look run in one turn, so nothing can be displayed before
                // observation starts.
                say();
                look();
            });
            WaitUntil(() => display.TargetText == final);
            // values is copied on the UI thread, where look writes to it.
            return Ui(() => values.ToArray());
        }

        public static string Record(SubtitleViewModel window, bool stop)
        {
            // Records one update, Hello and Bonjour, that does not end its sentence; with stop
            // false the session is still running when the caller closes.
            Run(window);
            Say("s1", 1, "Hello", "Bonjour");
            if (stop)
            {
                Stop(window);
            }
            return window.SubConfigInstance.SavePath;
        }

        public static string Kept(string path)
        {
            // Lists which of the four outputs exist next to path, always in this order; for
            // example, tmp wav.tmp when only the temporary text and audio remain.
            return string.Join(" ", new[] { "tmp", "txt", "wav.tmp", "wav" }.Where(e => File.Exists(path + "." + e)));
        }
    }

    [Collection("App")]
    public class SubtitleTests
    {
        [Fact]
        public void StartsAndStopsOnlyWhenAuthorized()
        {
            var window = Open(authorize: false);
            // Unauthorised, the start-stop command does nothing and the state stays Ready.
            Execute(window.StartStopCommand);
            Assert.Equal(Ready, window.EngineStateForUser);

            Authorize();
            Run(window);
            Assert.Equal(Subtitle_Recoginizing_Prompt, window.SubtitlePromptText);
            Stop(window);
            Assert.Equal(Subtitle_StartPrompt, window.SubtitlePromptText);
            // A stop shows a notice with the stop prompt; its link starts again, which makes the
            // second start request counted below.
            Assert.Equal((true, Subtitle_StopStatus_Prompt), (window.IsNotificationVisible, window.Notification.PreText));

            Ui(window.Notification.HyperLinkAction);
            Reach(window, Started);
            Assert.Equal(2, Starts(window).Count);
        }

        [Fact]
        public void LatinTargetWordByWordUpToAPunctuationOrWhenFarBehind()
        {
            var window = Open();
            Run(window);
            var display = window.DisplayTranslateItem;
            // A new three-word target is revealed one word at a time: one, one two, one two three.
            Assert.Equal(new[] { "one", "one two", "one two three" }, Shown(window, () => Say("s1", 1, "a", "one two three"), "one two three"));
            Say("s1", 2, "a b", "one two three four five six seven. eight");
            Settle();
            // After sequence 2 settles, the display must still read one two three.
            Assert.Equal("one two three", Ui(() => display.TargetText));

            // Update 3 has a full stop after nine and two more words; the display advances up to
            // and including the stop and stays there after settling.
            var cut = "one two three four five six seven eight nine.";
            Say("s1", 3, "a b c", cut + " ten eleven");
            WaitUntil(() => display.TargetText == cut);
            Settle();
            Assert.Equal(cut, Ui(() => display.TargetText));
            // Ten more words past the stop put the display far behind, and then the whole text is
            // shown.
            var farBehind = cut + " ten a b c d e f g h i j";
            Say("s1", 4, "a b c d", farBehind);
            WaitUntil(() => display.TargetText == farBehind);
        }

        [Fact]
        public void LatinTargetKeepsItsLastLetterAndEndingPunctuation()
        {
            var window = Open();
            Run(window);
            var display = window.DisplayTranslateItem;
            Say("s1", 1, "Hello", "Bonjour");
            WaitUntil(() => display.TargetText == "Bonjour");

            Say("s1", 2, "Hello all", "Bonjour one two three four five six.");
            // The full stop at the end is kept, so the sentence shows whole with its punctuation.
            WaitUntil(() => display.TargetText == "Bonjour one two three four five six.");

            Say("s1", 3, "Hello all", "Bonjour one two three four five six!", isEnd: true);
            // An ending update that only changes the final mark to ! replaces the one shown.
            WaitUntil(() => display.TargetText == "Bonjour one two three four five six!");
        }

        [Fact]
        public void LatinTargetGathersNoSpacesWhileALineBreakWaits()
        {
            var window = Open();
            Run(window);
            var display = window.DisplayTranslateItem;
            // s1 ends here; afterwards s2's first update must leave the display unchanged for at
            // least 300 ms.
            Say("s1", 1, "Hello", "one two", isEnd: true);
            WaitUntil(() => display.TargetText == "one two");

            Say("s2", 1, "Next", "next");
            System.Threading.Thread.Sleep(300);
            Assert.Equal("one two", Ui(() => display.TargetText));
        }

        [Fact]
        public void CharacterLanguagesCharacterByCharacterUpToAPunctuation()
        {
            // Source chinese and target ja-jp switch the display to steps of one character.
            var window = Open(true, "[subtitle]", "Subtitle_SourceLanguage=chinese", "Subtitle_TargetLanguage=ja-jp");
            Run(window);
            var display = window.DisplayTranslateItem;
            Assert.Equal(new[] { "一", "一二", "一二三" }, Shown(window, () => Say("s1", 1, "你好", "一二三"), "一二三"));

            Say("s1", 2, "你好吗", "一二三四五六七八。九十");
            // The display advances through the 。 and stops before the characters after it.
            WaitUntil(() => display.TargetText == "一二三四五六七八。");
            Settle();
            Assert.Equal("一二三四五六七八。", Ui(() => display.TargetText));
        }

        [Fact]
        public void StaleUpdatesAreDropped()
        {
            var window = Open();
            Run(window);
            var display = window.DisplayTranslateItem;
            // For the same sentence, an update with the same sequence 2 and then one with the
            // lower sequence 1 are both dropped, so the source stays Hello world.
            Say("s1", 2, "Hello world", "one two");
            WaitUntil(() => display.SourceText == "Hello world");
            Say("s1", 2, "Hello there", "uno");
            Say("s1", 1, "Hello there", "uno");
            Assert.Equal("Hello world", Ui(() => display.SourceText));

            // Once s1 has ended and s2 has begun on a new line, a later update to s1 is dropped as
            // well.
            Say("s1", 3, "Hello world", "one two", isEnd: true);
            Say("s2", 1, "Next", "next");
            WaitUntil(() => display.SourceText.EndsWith("\nNext"));
            Say("s1", 4, "Hello there", "uno");
            Assert.EndsWith("\nNext", Ui(() => display.SourceText));
        }

        [Fact]
        public void SentencesBeforeTheCurrentOneEndsWaitOrAreDropped()
        {
            var window = Open();
            Run(window);
            Say("s1", 1, "one", "uno");
            Say("s2", 1, "two", "dos", isEnd: true);
            Say("s3", 1, "three", "tres");
            // s1 stays current although s2 has ended and s3 has started; once s1 ends, the kept
            // items hold only s2 at that point.
            Assert.Equal("s1", window.CurrentTranscribeItem.SentenceId);
            Say("s1", 2, "one more", "uno mas", isEnd: true);
            Assert.Equal(new[] { "s2" }, window.TranscribeDataItems.Select(i => i.SentenceId));

            // s4 starts and s5 to s9 follow without s4 being kept; s10 then leaves s1, s2 and s4
            // kept. The ids are sorted because the order of the kept items is not asserted.
            Say("s4", 1, "four", "cuatro");
            for (int i = 5; i <= 9; i++)
            {
                Say("s" + i, 1, "more", "mas");
            }
            Assert.DoesNotContain(window.TranscribeDataItems, i => i.SentenceId == "s4");
            Say("s10", 1, "more", "mas");
            Assert.Equal(new[] { "s1", "s2", "s4" }, window.TranscribeDataItems.Select(i => i.SentenceId).OrderBy(i => i));
        }

        [Fact]
        public void FinishedSentencesAreKeptAndWrittenAndOldLinesTrimmed()
        {
            var window = Open();
            Run(window);
            var display = window.DisplayTranslateItem;
            // Each entry is source|target with spaces removed. The source keeps three lines, so D
            // pushes out A; the target still holds four lines at D and loses aa and bb together at
            // E.
            var expected = new[] { "A|aa", "A\nB|aa\nbb", "A\nB\nC|aa\nbb\ncc", "B\nC\nD|aa\nbb\ncc\ndd", "C\nD\nE|cc\ndd\nee" };
            for (int i = 0; i < expected.Length; i++)
            {
                var word = "abcde".Substring(i, 1);
                Say(word, 1, word.ToUpper(), word + " " + word, isEnd: true);
                WaitUntil(() => (display.SourceText + "|" + display.TargetText).Replace(" ", "") == expected[i]);
            }

            Say("f", 1, "F", "f f");
            Stop(window);
            var line = Environment.NewLine;
            // Each sentence, including f, which had not ended before the stop, is written to the
            // .tmp file as source, target and a blank line; for example, A, a a, then an empty
            // line.
            var written = string.Concat("abcdef".Select(w => char.ToUpper(w) + line + w + " " + w + line + line));
            Assert.Equal(written, File.ReadAllText(window.SubConfigInstance.SavePath + ".tmp"));
            // After the stop, the prompt text is empty.
            Assert.Equal("", window.SubtitlePromptText);
        }

        [Fact]
        public void LanguageSwapStopsTheSessionAndTheNextUsesThem()
        {
            var window = Open(false, "[subtitle]", "Subtitle_TargetLanguage=chinese");
            // Target is chinese; swapping while nothing runs makes english the source.
            Execute(window.SwapLanguageCommands);
            Assert.Equal("english", window.SubConfigInstance.CurrentSourceLanguage.ID);

            Authorize();
            Run(window);
            // Swapping during a session stops it without a notice, and the next start asks for
            // chinese to english.
            Execute(window.SwapLanguageCommands);
            Reach(window, Ready);
            Assert.False(window.IsNotificationVisible);
            Run(window);
            var language = Starts(window).Last().Language;
            Assert.Equal(("chinese", "english"), (language.FromLanguage, language.ToLanguage));
        }

        [Fact]
        public void SessionRestartsWhenTheAccountTurnsPaid()
        {
            var window = Open();
            Run(window);
            Say("s1", 1, "Hello", "Bonjour");
            var balance = BalanceManager.Instance;
            // A balance update on an unpaid account leaves the session running.
            Ui(() => balance.UpdateAccountBalanceStatus());
            Assert.Equal(Started, window.EngineStateForUser);
            try
            {
                // The account is marked paid only inside try and reset in finally, because the
                // singleton outlives this test; turning paid restarts the session, which is
                // counted as a second start.
                balance.IsPaiedAccount = true;
                Ui(() => balance.UpdateAccountBalanceStatus());
                WaitUntil(() => Starts(window).Count == 2 && window.EngineStateForUser == Started);
            }
            finally
            {
                balance.IsPaiedAccount = false;
            }
            // The restart clears the displayed source text.
            Assert.Null(window.DisplayTranslateItem.SourceText);
        }

        [Fact]
        public void ErrorCodesShowTheirNotices()
        {
            var window = Open();
            Run(window);
            // Each code paired with the notice expected when a stop arrives carrying it; null for
            // both texts means no notice. An unknown code gets the default message.
            var notices = new (string Code, string PreText, string LinkText)[]
            {
                ("TRANSLATION_START_FAILED", TranslateTimeoutPrompt, null),
                ("TIME_OUT", TranslateTimeoutPrompt, TranslateTimeoutPrompt_LinkText),
                ("ACCOUNT_OCCUPIED", Account_Occupied, null),
                ("ERR_AUDIO_INPUT_UNAVAILABLE", null, SoundInputDevice_OpenPage),
                ("ERR_AUDIO_OUTPUT_UNAVAILABLE", null, SoundDevice_OpenPage),
                ("UNHEARD_OF", Default_ErrorMessage, null),
                ("ERR_DEVICE_UNAVAILABLE", null, null),
            };
            foreach (var notice in notices)
            {
                // The notice is hidden before each delivery, so a visible notice means this code
                // raised it.
                Ui(() => window.IsNotificationVisible = false);
                Deliver(Engine(SpeechCommand_Stopped, notice.Code));
                var shown = window.IsNotificationVisible ? (window.Notification.PreText, window.Notification.LinkText) : (null, null);
                Assert.Equal((notice.PreText, notice.LinkText), shown);
            }
        }

        [Fact]
        public void UnknownErrorShowsTheDefaultNoticeOnlyWhenStarted()
        {
            var window = Open();
            var unknown = Engine(SpeechCommand_Started, "UNHEARD_OF");
            var shown = true;
            Run(window, () =>
            {
                // Delivered in the same turn as the press, before the state reaches Started, the
                // unknown code shows no notice.
                VoiceEngineController.Instance.DeliverMessage(unknown);
                shown = window.IsNotificationVisible;
            });
            Assert.False(shown);

            Ui(() =>
            {
                // Changing the source language and then delivering still shows nothing.
                window.ChangeSourceLanguageCommand.Execute(null);
                VoiceEngineController.Instance.DeliverMessage(unknown);
            });
            Assert.False(window.IsNotificationVisible);

            Run(window);
            Deliver(unknown);
            // Only once the state is Started does the unknown code show the default message.
            Assert.Equal((true, Default_ErrorMessage), (window.IsNotificationVisible, window.Notification.PreText));
        }

        [Fact]
        public void NetworkErrorNoticeHidesItselfAndRestarts()
        {
            var window = Open();
            Run(window);
            Deliver(Engine(SpeechCommand_Stopped, "NETWORK_ERROR"));
            Assert.Equal((true, NetWorkErrorMsg + Notification_AutoRestart), (window.IsNotificationVisible, window.Notification.PreText));

            // A second error soon after: its notice keeps its own ten seconds, and restarts once.
            System.Threading.Thread.Sleep(1500);
            // The second error's notice must stay at least ten seconds from this moment before it
            // hides, and the session must restart only once, counted as the second start request.
            var second = DateTime.Now;
            Deliver(Engine(SpeechCommand_Stopped, "SERVER_ERROR"));
            WaitUntil(() => !window.IsNotificationVisible && Starts(window).Count == 2, 15000);
            Assert.True(DateTime.Now - second >= TimeSpan.FromSeconds(10));
            Reach(window, Started);
            // Settling before the recount lets any late extra restart show up.
            Settle();
            Assert.Equal(2, Starts(window).Count);
        }

        [Fact]
        public void AlarmsWarnOfALowBalanceOrStopALongSession()
        {
            var window = Open();
            Run(window);
            Deliver(Engine(SpeechCommand_Alarm, "LOW_WATER_BALANCE"));
            // A low balance shows a link notice without stopping the session.
            Assert.Equal((true, ServiceExpiredReminder), (window.IsNotificationVisible, window.Notification.LinkText));

            Deliver(Engine(SpeechCommand_Alarm, "LONG_TIME_TRANSLATION"));
            // A long-session alarm stops the session and shows the too-long prompt.
            Reach(window, Ready);
            Assert.Equal((true, TooLongTimePrompt), (window.IsNotificationVisible, window.Notification.PreText));
        }

        [Fact]
        public void WindowHintIsShownAndClosedWithoutTouchingOtherNotices()
        {
            var window = Open();
            var hint = new HintRowItem() { hintLink = new HintLink() { linkText = "Pin the window" } };
            Ui(() => Manager.WindowHintChanged(hint));
            // A hint shows its link text as the notice's pre text; closing it, or a null hint,
            // clears the notice entirely.
            Assert.Equal((true, "Pin the window"), (window.IsNotificationVisible, window.Notification.PreText));
            Ui(window.Notification.CloseNotifiCationAction);
            Assert.Equal((false, null), (window.IsNotificationVisible, window.Notification));

            Ui(() => Manager.WindowHintChanged(hint));
            Ui(() => Manager.WindowHintChanged(null));
            Assert.Equal((false, null), (window.IsNotificationVisible, window.Notification));

            Ui(() => Manager.WindowHintChanged(hint));
            // When an error notice follows a hint, clearing the hint leaves the error notice in
            // place.
            Deliver(Engine(SpeechCommand_Stopped, "ACCOUNT_OCCUPIED"));
            Ui(() => Manager.WindowHintChanged(null));
            Assert.Equal((true, Account_Occupied), (window.IsNotificationVisible, window.Notification.PreText));
        }

        [Fact]
        public void MicrophoneMuteNoticeTurnsItOnAndTheSourceFollowsTheCheckBox()
        {
            var window = Open();
            try
            {
                Ui(() => AudioDevices.SetMicrophoneOn(false));
                // Muting shows the mute notice; its link sends a widget interaction request.
                // Unmuting in finally hides the notice and restores the device for later tests.
                Assert.Equal((true, Notify_MicrophoneMute_Group), (window.IsNotificationVisible, window.Notification.PreText));
                var before = Requests.Count;
                Ui(window.Notification.HyperLinkAction);
                Assert.Contains(Requests.Skip(before), r => r.Command == CognitionCommand_Widget_Interaction);
            }
            finally
            {
                Ui(() => AudioDevices.SetMicrophoneOn(true));
            }
            Assert.False(window.IsNotificationVisible);

            Run(window);
            // With the microphone box checked, the source is the default microphone and True is
            // saved; unchecking stops the session, and the next start uses the default
            // communication source.
            Assert.Equal(VoiceSourceType.DefaultMicrophone, Starts(window).Last().VoiceSource);
            Assert.Equal("True", ClientConfigManager.Instance.Read("subtitle", "Subtitle_MicOpen"));
            Ui(() => window.IsCheckMic = false);
            Reach(window, Ready);
            Run(window);
            Assert.Equal(VoiceSourceType.DefaultCommunication, Starts(window).Last().VoiceSource);
        }

        [Fact]
        public void DeviceNoticesPointToTheSoundSettings()
        {
            var window = Open();
            try
            {
                Ui(() => AudioDevices.SetDefaultDevice(false, "speakers"));
                // Before a run, an output device appearing shows nothing; with no output device,
                // the press shows the no-device link in the same turn.
                Assert.False(window.IsNotificationVisible);
                Ui(() => AudioDevices.SetDefaultDevice(false, null));
                var notice = "";
                Run(window, () => notice = window.IsNotificationVisible ? window.Notification.LinkText : null);
                Assert.Equal(SoundDevice_Output_NoDevice, notice);

                Ui(() => AudioDevices.SetDefaultDevice(false, "speakers"));
                // A new default output while running shows the changed notice; its link hides it
                // and opens the sound settings view. finally removes the device again.
                Assert.Equal((true, SoundDevice_Output_DefaultChanged), (window.IsNotificationVisible, window.Notification.LinkText));
                Ui(window.Notification.HyperLinkAction);
                Assert.False(window.IsNotificationVisible);
                Assert.True(Has(ChangeViews, ViewType.SoundSetting));
            }
            finally
            {
                Ui(() => AudioDevices.SetDefaultDevice(false, null));
            }
        }

        [Fact]
        public void ClosingAsksFirstAndKeepsOnlyTheChosenFilesOfFinishedSentences()
        {
            var window = Open();
            // With nothing recorded, closing goes ahead without a dialog.
            Assert.True(Ui(() => window.ClosingWindow(null)));
            Assert.Empty(Dialogs);
            var path = Record(window, stop: true);
            DialogAnswer = false;
            // Answering no cancels the close and leaves the temporary text and audio in place.
            Assert.False(Ui(() => window.ClosingWindow(null)));
            Assert.Equal("tmp wav.tmp", Kept(path));

            DialogAnswer = true;
            window.ToSaveTextFile = true;
            // Answering yes with text chosen keeps only the txt file and raises a toast naming the
            // save path.
            Assert.True(Ui(() => window.ClosingWindow(null)));
            Assert.Equal("txt", Kept(path));
            Assert.Contains(Dialogs, d => d.ToView == ViewType.CustomToast && d.MainMessage == string.Format(SavePrompt, path));

            path = Record(window, stop: true);
            window.ToSaveAudioFile = true;
            Assert.True(Ui(() => window.ClosingWindow(null)));
            // With audio also chosen, only the wav file remains.
            Assert.Equal("wav", Kept(path));

            path = Record(window, stop: false);
            window.ToSaveTextFile = window.ToSaveAudioFile = true;
            Assert.True(Ui(() => window.ClosingWindow(null)));
            // For a session still running, nothing is kept even with both chosen; the three closes
            // have raised two toasts in all.
            Assert.Equal("", Kept(path));
            Assert.Equal(2, Dialogs.Count(d => d.ToView == ViewType.CustomToast));
        }

    }
}
