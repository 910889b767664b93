/*
 * Static helpers for the running process and machine. They read assembly metadata, probe write
 * access by writing and deleting a temporary file, and check elevation, admin membership and the
 * UAC policy. Some of them log failures through LogService and return false, one throws, and one
 * has no exception handling at all.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Microsoft.Win32;

namespace FlashPlayerUpdater.global {
  internal class Helper {
    public static string AssemblyVersion => Assembly.GetExecutingAssembly().GetName().Version.ToString();

    public static bool HasWriteAccessToFolder(string folderPath) {
      try {
        // Only the directory part of folderPath is used, so passing C:\a\b probes C:\a, creating
        // it first if it is missing.
        if (!Directory.Exists(Path.GetDirectoryName(folderPath)))
          Directory.CreateDirectory(Path.GetDirectoryName(folderPath) ?? throw new InvalidOperationException());
        File.WriteAllText(Path.GetDirectoryName(folderPath) + "\\rt.txt", "1");
        File.Delete(Path.GetDirectoryName(folderPath) + "\\rt.txt");
        return true;
      } catch (Exception) {
        // Any failure to create, write or delete returns false instead of throwing.
        return false;
      }
    }


    public static string AssemblyTitle {
      get {
        var attributes
          = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
        if (attributes.Length > 0) {
          var titleAttribute = (AssemblyTitleAttribute) attributes[0];
          if (titleAttribute.Title != "")
            return titleAttribute.Title;
        }
        // Falls back to the file name from CodeBase when there is no title attribute or its title
        // is empty.
        return Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);
      }
    }

    public static string AssemblyProduct {
      get {
        var attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
        if (attributes.Length == 0)
          return "";
        return ((AssemblyProductAttribute) attributes[0]).Product;
      }
    }

    public static bool HasElevatedRights() {
      var hasElevatedRights = false;
      NativeMethods.OpenProcessToken(Process.GetCurrentProcess().Handle, 8, out var hToken);
      if (hToken.IsInvalid) {
        // An invalid token handle throws, built from the last Win32 error, and is not turned into
        // a false result.
        Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
      }

      var lpTokenInformation = IntPtr.Zero;
      try {
        var tokenInfLength = Marshal.SizeOf(typeof(TOKEN_ELEVATION));
        lpTokenInformation = Marshal.AllocHGlobal(tokenInfLength);
        // The buffer is sized exactly to TOKEN_ELEVATION. If the query fails, the result stays
        // false.
        if (NativeMethods.GetTokenInformation(hToken, TOKEN_INFORMATION_CLASS.TokenElevation, lpTokenInformation,
          tokenInfLength, out tokenInfLength)) {
          hasElevatedRights = ((TOKEN_ELEVATION) Marshal.PtrToStructure(lpTokenInformation,
            typeof(TOKEN_ELEVATION))).TokenIsElevated != 0;
        }
      } finally {
        // Runs on every path, so the buffer is freed and the token closed even when the query or
        // marshalling throws.
        if (lpTokenInformation != IntPtr.Zero)
          Marshal.FreeHGlobal(lpTokenInformation);
        hToken.Close();
      }
      return hasElevatedRights;
    }

    public static bool UserHasAdminRights() {
      try {
        var isAdmin = false;

        var principal
          = new WindowsPrincipal(WindowsIdentity.GetCurrent());
        if (principal.IsInRole(WindowsBuiltInRole.Administrator))
          isAdmin = true;

        return isAdmin;
      } catch (Exception ex) {
        // Any exception from the identity lookup is logged and reported as not admin.
        LogService.LogError(ex);
        return false;
      }
    }

    public static bool UACisEnabled() {
      var isUacEnabled = false;

      // A missing key or value gives null, which Convert.ToInt32 turns into 0, so UAC counts as
      // disabled. Only an EnableLUA of exactly 1 returns true.
      var enableLua = Convert.ToInt32(
        Registry.GetValue(
          @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System",
          "EnableLUA", null), CultureInfo.InvariantCulture);
      if (enableLua == 1)
        isUacEnabled = true;
      return isUacEnabled;
    }
  }
}
