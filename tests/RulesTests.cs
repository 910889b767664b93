/*
 * Tests the rules behind the updater's version comparison, license validity and autostart
 * shortcut.
 */
using System.IO;
using System.Reflection;
using Xunit;

namespace FlashPlayerUpdater.Tests
{
    public class RulesTests
    {
        [Theory]
        [InlineData("1.0.0.0", "1.0.0.1", true)]
        [InlineData("2.0.0.0", "1.9.9.9", false)]
        [InlineData("1.2.0.0", "1.10.0.0", true)]
        [InlineData("1.10.0.0", "1.9.0.0", false)]
        [InlineData("1.0.0.0", "1.0.0.0", false)]
        [InlineData("unknown", "1.0.0.0", true)]
        [InlineData("N/A", "1.0.0.0", false)]
        public void VersionComparison(string localVersion, string latestVersion, bool outdated)
        {
            // The third slot receives the out result; reflection writes it back into the array.
            // The cases show parts compare numerically ("1.2" < "1.10"), equal versions are not
            // outdated, "unknown" counts as outdated and "N/A" does not.
            object[] arguments = { localVersion, latestVersion, false };
            typeof(Updater).GetMethod("CompareVersionStrings", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(new Updater(null), arguments);
            Assert.Equal(outdated, arguments[2]);
        }

        [Fact]
        public void LicenseIsValidOnlyForASuccessfulAnswerThatIsNotInvalid()
        {
            LicenseManager manager = new LicenseManager();
            // A fresh manager holds no license; validity needs both success true and license
            // "valid".
            Assert.False(manager.licenseIsValid());
            manager.localLicense = new License { success = false, license = "valid" };
            Assert.False(manager.licenseIsValid());
            manager.localLicense = new License { success = true, license = "invalid" };
            Assert.False(manager.licenseIsValid());
            manager.localLicense = new License { success = true, license = "valid" };
            Assert.True(manager.licenseIsValid());
        }

        [Fact]
        public void AutostartShortcutTargetsTheProgram()
        {
            // A random folder under the temp path keeps the file apart from other runs, and the
            // finally block removes it recursively.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            try
            {
                Shortcut.CreateShortcut(folder + "\\Alternative Flash Player Auto-Updater.lnk", "/opt/afpau/FlashPlayerUpdater.exe", "Alternative updater for Flash Player", "/opt/afpau/FlashPlayerUpdater.exe, 0", 1, "/opt/afpau");
                // The saved file is read back line by line, and a TargetPath line naming the
                // program is expected.
                Assert.Contains("TargetPath=/opt/afpau/FlashPlayerUpdater.exe", File.ReadAllLines(Path.Combine(folder, "Alternative Flash Player Auto-Updater.lnk")));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
