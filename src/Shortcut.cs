/*
 * Creates a .lnk file through the Windows Script Host COM object. CreateShortcut opens or creates
 * the shortcut at path, sets its target, description, icon, window style and working folder, and
 * Save writes it to disk.
 */
using IWshRuntimeLibrary;

namespace FlashPlayerUpdater
{
    class Shortcut
    {
        private static WshShellClass WshShell;

        private Shortcut()
        {
        }

        public static void CreateShortcut(string path, string targetPath, string description, string iconPath, int windowStyle, string workingDirectory)
        {
            WshShell = new WshShellClass();

            // Create the shortcut
            IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)WshShell.CreateShortcut(path);

            //'Set the shortcut properties
            shortcut.TargetPath = targetPath;
            shortcut.Description = description;
            shortcut.IconLocation = iconPath;
            shortcut.WindowStyle = windowStyle;
            shortcut.WorkingDirectory = workingDirectory;
            shortcut.Save();
        }
    }
}
