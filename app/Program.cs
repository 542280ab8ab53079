/*
 * Runs the client's view-model start-up without windows and prints each window request as a line.
 * The handlers are attached before InitSettings and Initial, so requests raised during start-up
 * are printed too. A background reader queues each line of standard input onto the main thread's
 * dispatcher as a launch argument; end of input stops the dispatcher loop, and UnInitial runs
 * after it.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Evritra.Voice.DataModels.UI;
using Evritra.Voice.VoiceViewModel;
using Newtonsoft.Json;

namespace Evritra.Voice.App
{
    /// <summary>
    /// The client's start, as its App does it, without windows: each window request is written
    /// as a line, and each later line of standard input is handed on as a later launch's
    /// argument.
    /// </summary>
    public static class Program
    {
        private static readonly object _outputLock = new object();

        public static void Main(string[] args)
        {
            var application = new Application();
            var manager = ViewModelManager.Instance;
            manager.CreateViewModelInstances();
            manager.MainWindowEvent += (sender, e) => Print($"MainWindowEvent {e.Type} {Describe(e.Args)}");
            manager.ChangeViewEvent += e => Print($"ChangeViewEvent {e.ToView} from={e.FromView} {e.MainMessage ?? Describe(e.Data)}");
            manager.CloseViewEvent += e => Print($"CloseViewEvent {e.CloseView} {Describe(e.Data)}");
            manager.ShowMessageDialogEvent += e =>
            {
                Print($"ShowMessageDialogEvent {e.ToView} {e.MainMessage}");
                // Every message-dialog request is answered with null.
                return null;
            };

            manager.InitSettings();
            manager.Initial(args.Length > 0 ? args[0] : null);

            // IsBackground, so this thread does not keep the process running, and ReadLine blocks
            // here instead of on the dispatcher thread.
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                {
                    // A new variable on each pass, so each queued action keeps its own line, while
                    // line itself is overwritten by later reads.
                    var argument = line.Trim();
                    application.Dispatcher.BeginInvoke(new Action(() => manager.ParseCommandLineArg(argument)));
                }
                // This is queued after every argument still pending, so those are handled before
                // the loop exits.
                application.Dispatcher.BeginInvoke(new Action(Dispatcher.ExitAllFrames));
            }) { IsBackground = true };
            reader.Start();

            Dispatcher.Run();
            manager.UnInitial();
        }

        private static string Describe(object value)
        {
            // Null, strings, primitives and enums print as text, with null printing as nothing;
            // other objects print as JSON.
            return value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum
                ? value?.ToString() : JsonConvert.SerializeObject(value);
        }

        private static void Print(string line)
        {
            lock (_outputLock)
            {
                Console.WriteLine(line);
            }
        }
    }
}
