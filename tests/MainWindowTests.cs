/*
 * Tests for the main window that drive it through real outside state: the settings file beside the
 * test runner, a registry key, and a local TCP listener posing as an HTTP proxy. Parallel runs are
 * switched off because tests share that file.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FlashPlayerUpdater.Tests
{
    public class MainWindowTests : IDisposable
    {
        private readonly string settingsFile = Path.Combine(Application.StartupPath, "Flash Player Auto-Updater.settings");

        /// <summary>
        /// xUnit disposes each test's instance, so the settings file never leaks into the next
        /// test; deleting an absent file does not throw.
        /// </summary>
        public void Dispose()
        {
            File.Delete(settingsFile);
        }

        [Fact]
        public void SettingsFileValuesWinAndMissingKeysTakeTheirDefaults()
        {
            File.WriteAllLines(settingsFile, new[] { "UseOtherProxy=1", "ProxyAddress=http://proxy.test:8080", "ProxyUser=user" });

            using (Form1 form = new Form1(new string[0], null))
            {
                Assert.Equal(1, form.UseOtherProxy);
                Assert.Equal("http://proxy.test:8080", form.ProxyAddress);
                Assert.Equal("user", form.ProxyUser);
                // These two keys are absent from the file. The assertions expect UseDefaultProxy's
                // default to be 1 and ProxyPassword to have no non-null default.
                Assert.Equal(1, form.UseDefaultProxy);
                Assert.Null(form.ProxyPassword);
            }
        }

        [Fact]
        public void MadeUpLicenseKeyIsShownAsNotValid()
        {
            const string keyPath = @"Software\lannoRel-coding\Alternative Flash Player Auto-Updater\Settings";
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(keyPath))
                key.SetValue("License", "MADE-UP-KEY");
            try
            {
                using (Form1 form = new Form1(new string[0], null))
                    Assert.Equal("License: not valid", form.Controls["licenseLabel"].Text);
            }
            finally
            {
                // The whole tree above the Settings key is removed so that no license survives
                // into other tests.
                Registry.LocalMachine.DeleteSubKeyTree(@"Software\lannoRel-coding");
            }
        }

        [Fact]
        public void UpdateCheckAtStartReadsProductPageThroughSettingsProxy()
        {
            // Port 0 lets the system choose a free port, which is read back from LocalEndpoint for
            // the settings file.
            TcpListener proxy = new TcpListener(IPAddress.Loopback, 0);
            proxy.Start();
            string requestLine = null;
            Task answer = Task.Run(() =>
            {
                using (TcpClient client = proxy.AcceptTcpClient())
                using (NetworkStream stream = client.GetStream())
                {
                    StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                    requestLine = reader.ReadLine();
                    // The request headers are consumed up to the blank line ending them; only then
                    // is the response sent.
                    while (reader.ReadLine() != "") { }
                    // The page reports the test assembly's own version as current.
                    byte[] page = Encoding.ASCII.GetBytes("<b>Current Version: " + typeof(Form1).Assembly.GetName().Version + "</b>");
                    byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + page.Length + "\r\nConnection: close\r\n\r\n");
                    stream.Write(head, 0, head.Length);
                    stream.Write(page, 0, page.Length);
                }
            });
            // SelfUpdateCheckAtStart is not set here, so the check at start comes from its
            // default.
            File.WriteAllLines(settingsFile, new[] { "UseDefaultProxy=0", "UseOtherProxy=1", "ProxyAddress=http://127.0.0.1:" + ((IPEndPoint)proxy.LocalEndpoint).Port });

            using (Form1 form = new Form1(new string[0], null))
            {
                form.Show();
                // Messages are pumped so Shown fires, for at most 200 × 50 ms = 10 s.
                for (int i = 0; i < 200 && !answer.IsCompleted; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(50);
                }
            }
            proxy.Stop();

            // A request sent through a proxy carries the absolute URL, which proves the proxy from
            // the settings was used.
            Assert.Equal("GET http://updates.example/portfolio/alternative-flash-player-auto-updater/ HTTP/1.1", requestLine);
        }
    }
}
