/*
 * Runs the built program under mono as a separate process with its own config folder, then checks
 * the lines it writes to standard output and its client log. Run creates the folder and
 * client.ini, starts the process and writes the input lines. When awaited text is given, it waits
 * for that text to show up in the log, then closes standard input, which the tests expect to end
 * the program. Reading the output starts before any input is written.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Evritra.Voice.Common;
using Xunit;

namespace Evritra.Voice.VoiceViewModel.Tests
{
    [Collection("App")]
    public class StartProgramTests
    {
        /// <summary>
        /// Runs the start in a new process with its own client folder, which holds these config
        /// lines; hands it the input lines and ends its input once its client log holds the
        /// awaited text (or at once, or after 20 s); returns what it wrote, a line each, and its
        /// client log.
        /// </summary>
        private static (string[] Lines, string Log) Run(string argument, string[] config, string awaited, params string[] input)
        {
            // A new GUID folder for each run keeps runs from sharing config or logs.
            var folder = Path.Combine(Host.Folder, "program-" + Guid.NewGuid().ToString("N"));
            var data = Path.Combine(folder, "Evritra", "Voice");
            Directory.CreateDirectory(data);
            // client.ini starts with the [setting] header, so every config line that is passed in
            // belongs to that section.
            File.WriteAllLines(Path.Combine(data, "client.ini"), new[] { "[setting]" }.Concat(config));
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EvritraVoice.exe");
            var info = new ProcessStartInfo("mono", $"\"{exe}\" {argument}")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            // The run relies on the program finding its data folder under XDG_CONFIG_HOME, which
            // is why client.ini and the log sit in Evritra/Voice below the new folder.
            info.EnvironmentVariables["XDG_CONFIG_HOME"] = folder;
            using (var process = Process.Start(info))
            {
                // Output is read asynchronously from the start, so a program that writes a lot
                // cannot fill the pipe and stall while the test writes input or waits.
                var output = process.StandardOutput.ReadToEndAsync();
                foreach (var line in input)
                {
                    process.StandardInput.WriteLine(line);
                }
                var log = Path.Combine(data, "logs", "client.log");
                var watch = Stopwatch.StartNew();
                // When awaited is null the loop is skipped and input ends at once; otherwise the
                // log is polled every 100 ms for up to 20 s, and running out of time does not by
                // itself fail the test.
                while (awaited != null && watch.ElapsedMilliseconds < 20000 && !(File.Exists(log) && File.ReadAllText(log).Contains(awaited)))
                {
                    System.Threading.Thread.Sleep(100);
                }
                process.StandardInput.Close();
                // The program gets 30 s to end once its input is closed; if it is still running,
                // it is killed and the test fails.
                if (!process.WaitForExit(30000))
                {
                    process.Kill();
                    Assert.Fail("the program did not end when its input did");
                }
                // Trimming also drops the \r of Windows line ends, and blank lines are removed, so
                // the expected arrays list only non-empty lines in order.
                var lines = output.Result.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
                return (lines, File.ReadAllText(log));
            }
        }

        [Fact]
        public void FirstStartShowsSetUpThenHandlesEachInputLine()
        {
            // No config lines means no set-up; the input is an empty line and then
            // lva:wovsettings. The six expected lines are the whole output in order, with ShowOOBE
            // appearing twice.
            var lines = Run("", new string[0], null, "", "lva:wovsettings").Lines;

            Assert.Equal(new[]
            {
                "MainWindowEvent ChangeNotifyIcon VSIUnavailable",
                "MainWindowEvent TryToRefreshHotKey {\"Type\":1,\"Name\":\"Win+Alt+V\"}",
                "MainWindowEvent ShowNotifyIcon",
                "MainWindowEvent ShowOOBE",
                "MainWindowEvent ShowNotifyIconContextMenu",
                "MainWindowEvent ShowOOBE"
            }, lines);
        }

        [Fact]
        public void CognitionAsTheArgumentOfAStartWakesTheAssistantOnceAuthorized()
        {
            var wakeup = "command=" + Constants.CognitionCommand_Cognition_WakeupStart;
            // Config carries the set-up flag with language and endpoint; Run keeps input open
            // until the log shows the WakeupStart command.
            var run = Run(Constants.CommandLine_LvaCognition, new[] { "enable_0303175=true", "Language=en-US", "EndPoint=us" }, wakeup);

            // With the cognition command line as the start argument, the context-menu event must
            // not appear.
            Assert.DoesNotContain("MainWindowEvent ShowNotifyIconContextMenu", run.Lines);
            Assert.Contains(wakeup, run.Log);
        }
    }
}
