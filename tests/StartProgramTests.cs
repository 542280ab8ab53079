using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Evritra.Voice.VoiceViewModel.Tests
{
    [Collection("App")]
    public class StartProgramTests
    {
        [Fact]
        public async Task FirstStartShowsSetUpThenHandlesEachInputLine()
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EvritraVoice.exe");
            var info = new ProcessStartInfo("mono", $"\"{exe}\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            info.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(Host.Folder, "program");
            using (var process = Process.Start(info))
            {
                var output = process.StandardOutput.ReadToEndAsync();
                process.StandardInput.WriteLine();
                process.StandardInput.WriteLine("lva:wovsettings");
                process.StandardInput.Close();
                if (!process.WaitForExit(30000))
                {
                    process.Kill();
                    Assert.Fail("the program did not end when its input did");
                }
                var lines = (await output).Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0);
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
        }
    }
}
