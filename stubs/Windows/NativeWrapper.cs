// Stand-in for the client's native Windows calls: the profile calls work on the client config
// file through ClientConfigManager, the serial number comes from the registry and the
// connection state from the machine's network.
using Microsoft.Win32;

namespace Evritra.Voice.Common
{
    public static class NativeWrapper
    {
        public static string ReadProfile(string section, string key)
        {
            return ClientConfigManager.Instance.Read(section, key);
        }

        public static void WriteProfile(string section, string key, string value)
        {
            ClientConfigManager.Instance.Write(section, key, value);
        }

        public static string GetProductSN()
        {
            return Registry.GetValue(@"HKEY_LOCAL_MACHINE\HARDWARE\DESCRIPTION\System\BIOS", "SystemSerialNumber", "") as string ?? "";
        }

        public static bool InternetGetConnectedState(ref int flags, int reserved)
        {
            bool connected = NetworkHelper.CheckNet();
            flags = connected ? 1 : 0;
            return connected;
        }
    }
}
