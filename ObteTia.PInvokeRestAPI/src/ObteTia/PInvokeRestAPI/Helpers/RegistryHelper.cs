/*
 * Reads one named value from a fixed key under HKEY_CURRENT_USER, returning null when the key or
 * the value is absent.
 */
using Microsoft.Win32;

namespace ObteTia.PInvokeRestAPI.Helpers
{
    public static class RegistryHelper
    {
        static string HKCU_UninstallMinoZoPrint = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\RApp\Print Driver";

        public static object ReadRegistry(string key)
        {
            using (RegistryKey localKey  = Registry.CurrentUser.OpenSubKey(HKCU_UninstallMinoZoPrint, RegistryKeyPermissionCheck.ReadSubTree))
            {
                return localKey?.GetValue(key);
            }
        }
    }
}
