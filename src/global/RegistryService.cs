using System;
using System.Runtime.InteropServices;
using System.Text;

namespace FlashPlayerUpdater.global {
  internal static class WinApi {
    internal const int ERROR_SUCCESS = 0;

    /// <summary>
    /// Access flags that pick the 64-bit or 32-bit registry view regardless of process bitness.
    /// </summary>
    internal const uint KEY_WOW64_64KEY = 0x0100;
    internal const uint KEY_WOW64_32KEY = 0x0200;

    [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
    internal static extern int RegOpenKeyEx(SafeHandle hKey, string subKey, uint options, uint sam, out IntPtr phkResult);

    [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    internal static extern int RegQueryValueEx(
      IntPtr hKey,
      string lpValueName,
      int lpReserved,
      out uint lpType,
      StringBuilder lpData,
      ref uint lpcbData);

    [DllImport("advapi32.dll", SetLastError = true)]
    internal static extern int RegCloseKey(IntPtr hKey);
  }

  internal class RegistryService {
    /// <summary>
    /// Reads a string value into a 255-character buffer, and cbData starts at that capacity in
    /// bytes. The return codes of open, query and close are ignored, so any failure or empty value
    /// yields szDefaultValue.
    /// </summary>
    public static string GetRegValue(
      SafeHandle hKey,
      string lpszSubKey, string szKey,
      string szDefaultValue) {
      var value = new StringBuilder(255);
      var cbData = (uint) value.Capacity * 2;

      try {
        // Access 0x101 is KEY_QUERY_VALUE (0x1) plus KEY_WOW64_64KEY (0x100), so a 32-bit process
        // still reads the 64-bit view.
        WinApi.RegOpenKeyEx(hKey, lpszSubKey, 0, 0x101, out var subKeyHandle);

        WinApi.RegQueryValueEx(
          subKeyHandle,
          szKey,
          0,
          out _,
          value,
          ref cbData);

        WinApi.RegCloseKey(subKeyHandle);
      } catch (Exception ex) {
        LogService.LogError(ex);
      }
      var sValue = value.ToString();

      if (string.IsNullOrEmpty(sValue))
        return szDefaultValue;
      return sValue;
    }
  }
}
