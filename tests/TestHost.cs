using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Evritra.Voice.Common;
using Evritra.Voice.DataModels.UI;
using Evritra.Voice.Message;
using Evritra.Voice.VoiceEngine;
using Evritra.Voice.VoiceEngine.Setting;
using Evritra.Voice.VoiceSpeechService;
using Evritra.Voice.VoiceViewModel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Evritra.Voice.VoiceViewModel.Tests
{
    /// <summary>
    /// The program as its start joins it, for the tests: a UI thread running the dispatcher, the
    /// Application and the view models created on it, and a client data folder of the tests' own
    /// (under Mono the application data folder follows XDG_CONFIG_HOME), removed at exit.
    /// </summary>
    public static class Host
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "evritra-tests-" + Guid.NewGuid().ToString("N"));

        private static readonly Dispatcher _ui;

        public static readonly List<MainWindowEventArgs> MainWindowEvents = new List<MainWindowEventArgs>();
        public static readonly List<ChangeViewEventArgs> ChangeViews = new List<ChangeViewEventArgs>();
        public static readonly List<CloseViewEventArgs> CloseViews = new List<CloseViewEventArgs>();
        public static readonly List<ChangeViewEventArgs> Dialogs = new List<ChangeViewEventArgs>();

        /// <summary>
        /// What the views answer a dialog.
        /// </summary>
        public static bool? DialogAnswer;

        static Host()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Folder);
            using (var ready = new ManualResetEventSlim())
            {
                Dispatcher ui = null;
                var thread = new Thread(() =>
                {
                    new Application();
                    ui = Dispatcher.CurrentDispatcher;
                    var manager = ViewModelManager.Instance;
                    manager.CreateViewModelInstances();
                    manager.MainWindowEvent += (sender, e) => Record(MainWindowEvents, e);
                    ready.Set();
                    Dispatcher.Run();
                }) { IsBackground = true };
                thread.Start();
                ready.Wait();
                _ui = ui;
            }
        }

        public static ViewModelManager Manager => ViewModelManager.Instance;

        public static string ConfigFile => Paths.ConfigFilename;

        public static void Ui(Action action) => _ui.Invoke(action);

        public static T Ui<T>(Func<T> func)
        {
            T result = default(T);
            _ui.Invoke(() => result = func());
            return result;
        }

        /// <summary>
        /// Starts the client afresh, as a new launch with this argument: the old run ends, the
        /// config holds only the given lines, the recorded events are cleared, and the settings
        /// are loaded before Initial, as the start does. With set-up done it waits until VSI is
        /// authorized.
        /// </summary>
        public static void Start(string arg = null, bool setUp = false, params string[] config)
        {
            Ui(() =>
            {
                if (Manager.IsInitialized)
                {
                    Manager.UnInitial();
                }
                // A new process would start with voice not enabled.
                Manager.UpdateOOBEInfo(false, null, null);
                Directory.CreateDirectory(Path.GetDirectoryName(ConfigFile));
                // The first line of a key wins, so the given lines (which may open other sections)
                // come before the defaults.
                var lines = new List<string> { "[setting]" };
                lines.AddRange(config);
                lines.Add("[setting]");
                if (setUp)
                {
                    lines.AddRange(new[] { "enable_0303175=true", "Language=en-US", "EndPoint=us" });
                }
                lines.Add("CloudConfigAddress=http://127.0.0.1:1/");
                File.WriteAllLines(ConfigFile, lines);
                Manager.IsVSIAvailable = null;
                Manager.HasNewUpdatePackage = false;
                Clear();
                _requestsAtStart = VoiceEngineController.Instance.Requests.Count;
                DialogAnswer = null;
                Manager.ChangeViewEvent = e => Record(ChangeViews, e);
                Manager.CloseViewEvent = e => Record(CloseViews, e);
                Manager.ShowMessageDialogEvent = e => { Record(Dialogs, e); return DialogAnswer; };
                Manager.InitSettings();
                Manager.Initial(arg);
            });
            if (setUp)
            {
                WaitForEngine();
            }
        }

        private static int _requestsAtStart;

        /// <summary>
        /// What the engine was asked since the last start, oldest first.
        /// </summary>
        public static List<ClientMessage> Requests
        {
            get
            {
                var requests = VoiceEngineController.Instance.Requests;
                return requests.GetRange(_requestsAtStart, requests.Count - _requestsAtStart);
            }
        }

        public static bool Requested(string msg, string command)
        {
            return Requests.Exists(r => r.Msg == msg && r.Command == command);
        }

        /// <summary>
        /// The engine says this (a ServiceMessage or an older JSON string), on the UI thread.
        /// </summary>
        public static void Deliver(object message, MessageCallback callback = null)
        {
            Ui(() => VoiceEngineController.Instance.DeliverMessage(message, callback));
        }

        public static ServiceMessage Message(string msg, string command, object content = null)
        {
            return new ServiceMessage()
            {
                Msg = msg,
                Command = command,
                Content = content == null ? null : new ContentData() { Content = content, ContentType = content.GetType() }
            };
        }

        /// <summary>
        /// Waits until the engine's start (on its own thread) has ended with VSI authorized.
        /// </summary>
        public static void WaitForEngine()
        {
            WaitUntil(() => Manager.IsVSIAvailable == true && Has(MainWindowEventType.InstallOrUpdateService));
        }

        /// <summary>
        /// The engine authorizes again, as it does when the token is renewed.
        /// </summary>
        public static void Authorize()
        {
            Ui(() => VoicePropertyManager.Instance.UpdateVsiProperty("token", null, SpeechServiceManager.Instance.VoiceToTextConfig));
        }

        public static VSIStatusType LastIcon()
        {
            lock (MainWindowEvents)
            {
                return (VSIStatusType)MainWindowEvents.FindLast(e => e.Type == MainWindowEventType.ChangeNotifyIcon).Args;
            }
        }

        /// <summary>
        /// Whether the client log holds this text.
        /// </summary>
        public static bool Logged(string text) => File.ReadAllText(Path.Combine(Paths.LogFolder, "client.log")).Contains(text);

        public static void Clear()
        {
            lock (MainWindowEvents) MainWindowEvents.Clear();
            lock (ChangeViews) ChangeViews.Clear();
            lock (CloseViews) CloseViews.Clear();
            lock (Dialogs) Dialogs.Clear();
        }

        public static bool Has(List<ChangeViewEventArgs> list, ViewType view)
        {
            lock (list) return list.Exists(e => e.ToView == view);
        }

        public static bool Has(MainWindowEventType type)
        {
            lock (MainWindowEvents) return MainWindowEvents.Exists(e => e.Type == type);
        }

        /// <summary>
        /// Waits, while the UI thread goes on, until the condition holds; fails after the timeout.
        /// </summary>
        public static void WaitUntil(Func<bool> condition, int timeoutMs = 10000)
        {
            var watch = Stopwatch.StartNew();
            while (!Ui(condition))
            {
                Assert.True(watch.ElapsedMilliseconds < timeoutMs, "timed out waiting");
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Lets the UI thread run everything queued so far.
        /// </summary>
        public static void Settle()
        {
            Thread.Sleep(50);
            Ui(() => { });
        }

        /// <summary>
        /// Ends the client's run and removes the tests' folder.
        /// </summary>
        public static void Stop()
        {
            Ui(() =>
            {
                if (Manager.IsInitialized)
                {
                    Manager.UnInitial();
                }
            });
            Directory.Delete(Folder, true);
        }

        private static void Record<T>(List<T> list, T item)
        {
            lock (list) list.Add(item);
        }
    }
}

namespace Evritra.Voice.VoiceViewModel.Tests
{
    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }

    /// <summary>
    /// Every test runs in the one client; when they are done, its folder goes.
    /// </summary>
    public class AppFixture : IDisposable
    {
        public void Dispose() => Host.Stop();
    }
}
