// Stand-in for the Windows Script Host's COM library (IWshRuntimeLibrary), which exists only on
// Windows. It holds the members that Shortcut calls; Save writes the shortcut file at its path,
// its properties as plain "Name=Value" lines of text.
using System.IO;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string Description { get; set; }
        string IconLocation { get; set; }
        int WindowStyle { get; set; }
        string WorkingDirectory { get; set; }
        void Save();
    }

    public class WshShellClass
    {
        public object CreateShortcut(string path)
        {
            return new WshShortcut(path);
        }

        private class WshShortcut : IWshShortcut
        {
            private readonly string path;

            public WshShortcut(string path)
            {
                this.path = path;
            }

            public string TargetPath { get; set; }
            public string Description { get; set; }
            public string IconLocation { get; set; }
            public int WindowStyle { get; set; }
            public string WorkingDirectory { get; set; }

            public void Save()
            {
                File.WriteAllLines(path, new[]
                {
                    "TargetPath=" + TargetPath,
                    "Description=" + Description,
                    "IconLocation=" + IconLocation,
                    "WindowStyle=" + WindowStyle,
                    "WorkingDirectory=" + WorkingDirectory
                });
            }
        }
    }
}
