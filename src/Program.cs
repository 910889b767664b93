/*
 * Starts the updater's main window, first offering to place a startup shortcut in the all-users
 * Startup folder. Main does nothing if another process with the same name is running, unless the
 * first argument is -elevate. It picks German or Spanish prompt text from the installed UI culture
 * or a -german/-spanish argument. It reads the autorun preference from the fifth line of a
 * settings file and calls Shortcut.CreateShortcut when the user answers Yes. Form1 is started with
 * the arguments and the Startup folder path both on the normal path and when any setup step
 * throws.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace FlashPlayerUpdater
{
    static class Program
    {
        /// <summary>
        /// Checks if there is write access to the folder
        /// </summary>
        static bool hasWriteAccessToFolder(string folderPath)
        {
            // Write access is tested by actually creating and then deleting a small file. Any
            // exception, such as a missing folder or denied access, yields false.
            try
            {
                File.WriteAllText(folderPath + "\\rt.txt", "1");
                File.Delete(folderPath + "\\rt.txt");

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            string autoupdaterName = "Alternative Flash Player Auto-Updater";

            string AppSettingsFile = "Flash Player Auto-Updater.settings";
            string shortcutName = autoupdaterName + ".lnk";
            string startupPath = null;

            bool applicationAlreadyRunning = Program.applicationAlreadyRunning();

            // A first argument of -elevate clears the flag, so this launch proceeds even while
            // another process of the same name is running.
            if (args.Length > 0 && args[0] == "-elevate")
                applicationAlreadyRunning = false;

            // Upper-casing with the invariant culture lets the Contains checks below match
            // regardless of case; e.g. "German (Germany)" becomes "GERMAN (GERMANY)".
            string uiCultureEnglishName = CultureInfo.InstalledUICulture.EnglishName.ToUpperInvariant();

            if (applicationAlreadyRunning == false)
            {
                bool german = false;
                bool spanish = false;

                // German takes precedence over Spanish: if both the culture and an argument
                // qualify, only german is set. English text is used when neither flag is set.
                if (uiCultureEnglishName.Contains("GERMAN") || args.Contains("-german"))
                {
                    german = true;
                }
                else if (uiCultureEnglishName.Contains("SPANISH") || args.Contains("-spanish"))
                {
                    spanish = true;
                }
                try
                {
                    // A missing value returns the default "error" rather than null. If the key
                    // itself is missing, GetValue returns null and ToString throws, so the catch
                    // below starts the form with startupPath still null.
                    startupPath = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Common Startup", "error").ToString();
                    int AskIfCopyToAutorun = 1;
                    string AppSettingsFilePath = Application.StartupPath + "\\" + AppSettingsFile;
                    // The settings file is looked for next to the executable first, then in an
                    // application-data subfolder named after the updater.
                    if (!File.Exists(AppSettingsFilePath))
                        AppSettingsFilePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + autoupdaterName + "\\" + AppSettingsFile;
                    if (!File.Exists(AppSettingsFilePath))
                    {
                        AskIfCopyToAutorun = 1; // if no updater.settings file was found, default to "YES - ask the user if he wants an autorun" 
                    }
                    else
                    {
                        try
                        {
                            string[] updaterSettings = File.ReadAllLines(AppSettingsFilePath);
                            // The fifth line is expected to read like "AskIfCopyToAutorun=0".
                            // Stripping the prefix and trimming leaves "0", which parses to 0 and
                            // suppresses the prompt. A shorter file or a non-number throws, and
                            // the default of 1 is restored after a message.
                            AskIfCopyToAutorun = int.Parse(updaterSettings[4].Replace("AskIfCopyToAutorun=", null).Trim(), CultureInfo.InvariantCulture);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message + Environment.NewLine + "Loaded default settings");
                            AskIfCopyToAutorun = 1;
                        }
                    }

                    // The prompt appears only when no shortcut exists yet, the Startup folder is
                    // writable and the setting is 1. A No answer creates nothing, so the question
                    // comes back on the next launch.
                    if (!File.Exists(startupPath + "\\" + shortcutName) && hasWriteAccessToFolder(startupPath) && AskIfCopyToAutorun == 1)
                    {
                        DialogResult dialogResult;

                        if (german == true)
                        {
                            dialogResult = MessageBox.Show("Soll Alternative Flash Player Auto-Updater bei jedem Systemstart geladen werden?", "Autostart?", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                        }
                        else if (spanish == true)
                        {
                            dialogResult = MessageBox.Show("¿Desea que Alternative Flash Player Auto-Updater sea copiado en el directorio de inicio y que este inicie en conjunto con Windows?", "¿Autoarranque?", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        }
                        else
                        {
                            dialogResult = MessageBox.Show("Should Alternative Flash Player be loaded with Windows?", "Autostart?", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        }

                        // On Yes, the shortcut targets this executable, takes its first icon (",
                        // 0"), uses window style 1 (normal window) and sets the executable's
                        // folder as the working directory.
                        if (dialogResult == DialogResult.Yes)
                        {
                            //shortcut doesnt exist and software is being opened for the first time, autostart recommended:
                            Shortcut.CreateShortcut(startupPath + "\\" + shortcutName, Application.ExecutablePath, "Alternative updater for Flash Player", Application.ExecutablePath + ", 0", 1, Application.StartupPath);
                        }
                    }

                    Application.Run(new Form1(args, startupPath));
                }
                catch (Exception)
                {
                    // Any failure above still opens the main form, passing whatever startupPath
                    // held when the error occurred.
                    Application.Run(new Form1(args, startupPath));
                }
            }
        }

        /// <summary>
        /// Checks if the application was already opened (in cases where the software is ran from the startup folder)
        /// </summary>
        static private bool applicationAlreadyRunning()
        {
            bool isAlreadyRunning = false;

            // Lists the processes that share this process's name and returns true at the first one
            // whose Id differs from the current process. The current process appears in that list
            // too, so a match on name alone is not enough.
            Process currentProcess = Process.GetCurrentProcess();
            foreach (Process process in Process.GetProcessesByName(currentProcess.ProcessName))
            {
                if (process.Id != currentProcess.Id)
                {
                    isAlreadyRunning = true;
                    break;
                }
            }

            return isAlreadyRunning;
        }
    }
}
