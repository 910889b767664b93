/*
 * Appends an exception's message, inner exception and stack trace, prefixed by a timestamp in
 * invariant culture, to a log file in the application's startup folder.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace FlashPlayerUpdater.global {
  internal class LogService {
    public static void LogError(Exception ex) {
      try {
        var dateAsString = DateTime.Now.ToString(CultureInfo.InvariantCulture);
        File.AppendAllText(
          Application.StartupPath + "\\Alternative-Flash-Player-Auto-Updater.log",
          dateAsString + ": " + ex.Message + Environment.NewLine + ex.InnerException + Environment.NewLine +
          ex.StackTrace +
          Environment.NewLine);
      }
      catch (Exception) { }
    }
  }
}
