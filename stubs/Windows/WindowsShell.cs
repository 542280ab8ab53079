// Stand-ins for Windows' own programs and parts that the client hands work to: the browser,
// the uninstaller, the window manager, the touch keyboard, the desktop settings profile and the
// power-mode watcher. Each logs what it is given.
using Evritra.Voice.ActionEngine.Applications;
using Evritra.Voice.Common;

namespace Evritra.Voice.ActionEngine
{
    public static class WebBrowser
    {
        public static void Open(string address)
        {
            Logger.Instance.Info(nameof(WebBrowser), "Open", address);
        }
    }
}

namespace Evritra.Voice.ActionEngine.Applications
{
    public static class AppUninstaller
    {
        public static void Uninstall(UninstallAppItem item)
        {
            Logger.Instance.Info(nameof(AppUninstaller), "Uninstall", "name={0}, id={1}", item?.AppName, item?.AppId);
        }
    }
}

namespace Evritra.Voice.ActionEngine.WindowManagement
{
    public class WindowManager
    {
        public static WindowManager Instance { get; } = new WindowManager();

        public void UnInit()
        {
            Logger.Instance.Info(nameof(WindowManager), "UnInit", "Done");
        }
    }
}

namespace Evritra.Voice.ActionEngine.DesktopSettings
{
    public class SettingProfileController
    {
        public static SettingProfileController Instance { get; } = new SettingProfileController();

        public void Initialize(string language)
        {
            Logger.Instance.Info(nameof(SettingProfileController), "Initialize", "language={0}", language);
        }
    }
}

namespace Evritra.Voice.VoiceViewModel.TouchKeyBoard
{
    public static class TouchKeyboard
    {
        public static void Dispose()
        {
            Logger.Instance.Info(nameof(TouchKeyboard), "Dispose", "Done");
        }
    }
}

namespace Evritra.Voice.VoiceViewModel.Util
{
    public class WindowsPowerModeController
    {
        public static WindowsPowerModeController Instance { get; } = new WindowsPowerModeController();

        public void Initial()
        {
            Logger.Instance.Info(nameof(WindowsPowerModeController), "Initial", "Listening");
        }

        public void UnInitial()
        {
            Logger.Instance.Info(nameof(WindowsPowerModeController), "UnInitial", "Stopped");
        }
    }
}
