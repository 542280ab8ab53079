// Stand-in for the Windows checks of what is installed: it reads the registry (Mono keeps a
// file-backed one).
using Microsoft.Win32;

namespace Evritra.Voice.Common
{
    public static class NativeHelper
    {
        public static bool GetIsLvaInstalled()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Evritra\LVAD"))
            {
                return key != null;
            }
        }
    }

    public static class WindowsServiceHelper
    {
        public static bool IsServiceInstalled()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\LVAService"))
            {
                return key != null;
            }
        }
    }
}
