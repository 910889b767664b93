/*
 * Checks online for a newer release of the running program. If the user agrees, it downloads and
 * runs the installer, or opens the product page. CheckForUpdate builds a web client from the
 * form's proxy settings and reads the latest version from an update script when a probe file
 * answers, otherwise from the product web page. It then compares that version with the assembly
 * version. When the release is newer, it looks for the installer on two hosts. UpdateApplication
 * downloads the installer asynchronously, OnProgressChanged reports the percentage to the form,
 * and OnSelfUpdateDownloaded starts the installer and exits. The client, tmpDir and the
 * automatic-download flag are shared across these calls, so CheckForUpdate runs first.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace FlashPlayerUpdater
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct SID_AND_ATTRIBUTES
    {
        public IntPtr Sid;

        public int Attributes;
    }

    /// <summary>
    /// Matches the Win32 TOKEN_ELEVATION layout, where a nonzero TokenIsElevated means the token is
    /// elevated.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct TOKEN_ELEVATION
    {
        public int TokenIsElevated;
    }

    class Updater
    {
        /// <summary>
        /// A HEAD request for this file chooses the version source: a 200 OK reply selects the
        /// update script, and any other result sends the check to the product page.
        /// </summary>
        private const string EmptyTestFileUrl = "http://dl1.updates.example/p.txt";
        private const string LatestVersionScriptUrl = "http://dl1.updates.example/update.php?product=AFPAU";
        /// <summary>
        /// The first match of this four-part dotted pattern in the script's reply is taken as the
        /// latest version.
        /// </summary>
        private const string LatestVersionScriptRegex = "[0-9]*.[0-9]*.[0-9]*.[0-9]*";
        private const string LatestVersionWebsiteUrl = "http://updates.example/portfolio/alternative-flash-player-auto-updater/";
        /// <summary>
        /// Matches the version together with its label and closing bold tag, which CheckForUpdate
        /// removes afterwards.
        /// </summary>
        private const string LatestVersionWebsiteRegex = "Current Version: [0-9]*.[0-9]*.[0-9]*.[0-9]*</b>";

        /// <summary>
        /// The leading backslash lets this be appended directly to the Documents folder path when
        /// the program's own folder is not writable.
        /// </summary>
        private const string tmpDirName = @"\Alternative Flash Player Auto-Updater";

        /// <summary>
        /// CheckForUpdate replaces this with a new instance each time, so proxy settings from an
        /// earlier check do not carry over.
        /// </summary>
        private AutomaticDecompressionWebClient client = new AutomaticDecompressionWebClient();
        /// <summary>
        /// Set only when the script's dl=1 query answers "1". Without it, an outdated version opens
        /// the product page instead of downloading.
        /// </summary>
        private bool mayAutomaticallyDownloadAndUpdate = false;
        /// <summary>
        /// When true, the update prompt is shown in German.
        /// </summary>
        public bool german = false;
        /// <summary>
        /// Folder that receives update.exe. UpdateApplication sets it, and the completion handler
        /// reads it again.
        /// </summary>
        private string tmpDir = null;
        public Form1 frm = null;

        public Updater(Form1 frm)
        {
            this.frm = frm;
        }

        private string AssemblyVersion
        {
            get
            {
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        /// <summary>
        /// Compares an local version number against a server one
        /// </summary>
        private void CompareVersionStrings(string localVersion, string latestVersion, ref bool outdated)
        {
            try
            {
                // A local version without a dot counts as undetected: any value other than "N/A"
                // marks the program outdated, while "N/A" leaves the flag unchanged.
                if (localVersion.Contains("."))
                {
                    if (!String.IsNullOrEmpty(latestVersion))
                    {
                        if (latestVersion.Contains("Current version: "))
                        {
                            latestVersion = latestVersion.Replace("Current version: ", "");
                        }


                        // Parts are compared left to right, so the first differing part decides.
                        // outdated is only ever set to true here, so the caller passes it in as
                        // false.
                        string[] lv = latestVersion.Split(".".ToCharArray());
                        string[] iv = localVersion.Split(".".ToCharArray());

                        for (int i = 0; i < lv.Length; i++)
                        {
                            if (lv[i].Length > iv[i].Length)
                            {
                                int number = lv[i].Length - iv[i].Length;
                                for (int k = 0; k < number; k++)
                                {
                                    iv[i] = "0" + iv[i];
                                }
                            }
                            else if (lv[i].Length < iv[i].Length)
                            {
                                int number = iv[i].Length - lv[i].Length;
                                for (int k = 0; k < number; k++)
                                {
                                    lv[i] = "0" + lv[i];
                                }
                            }
                            //1 = 01
                            //11 = 11
                            if (int.Parse(iv[i], CultureInfo.InvariantCulture) < int.Parse(lv[i], CultureInfo.InvariantCulture))
                            {
                                outdated = true;
                                break;
                            }
                            else if (int.Parse(iv[i], CultureInfo.InvariantCulture) > int.Parse(lv[i], CultureInfo.InvariantCulture))
                            {
                                // A higher local part means the local version is newer, so the
                                // loop stops without marking outdated. Equal parts move on to the
                                // next position.
                                break;
                            }
                        }
                    }
                }
                else
                {
                    if (localVersion != "N/A")
                    {
                        //version could not be detected...natural case after update
                        outdated = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is shown in a message box and leaves outdated as it was.
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Sends a HEAD request without a proxy or credentials, ignoring the form's proxy settings,
        /// so only the status is fetched. It returns true only for 200 OK. Error statuses make
        /// GetResponse throw, which also returns false.
        /// </summary>
        private bool RemoteFileExists(string url)
        {
            try
            {
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                request.UseDefaultCredentials = false;
                request.Proxy = null;
                request.Method = "HEAD";
                HttpWebResponse response = request.GetResponse() as HttpWebResponse;
                HttpStatusCode statusCode = response.StatusCode;
                response.Close();
                return (statusCode == HttpStatusCode.OK);
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Creates the folder first if it is missing, then tests access by writing and deleting
        /// t.tmp. Any exception gives false.
        /// </summary>
        private bool hasWriteAccessToFolder(string folderPath)
        {
            try
            {
                if (Directory.Exists(folderPath) == false)
                {
                    Directory.CreateDirectory(folderPath);
                }

                File.WriteAllText(folderPath + "\\t.tmp", "1");
                File.Delete(folderPath + "\\t.tmp");
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Starts a background download of the installer to tmpDir as update.exe and returns
        /// immediately; the completion handler carries on from there. Exceptions are swallowed, so
        /// a failed start leaves the program running.
        /// </summary>
        private void UpdateApplication(string updateURL)
        {
            try
            {
                // If the program folder cannot be written, the installer is saved under the
                // Documents folder instead.
                if (hasWriteAccessToFolder(Application.StartupPath) == false)
                {
                    //in this case you need admin rights to update properly, if those are not avaiable, we will unzip the update files in an diff folder
                    tmpDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + tmpDirName;
                    Directory.CreateDirectory(tmpDir);
                }
                else
                {
                    //if we have write access anyways, we can extract and do shit in that folder
                    tmpDir = Application.StartupPath;
                }

                // Both handlers are attached before DownloadFileAsync starts, so no progress or
                // completion event is missed.
                client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(OnProgressChanged);
                client.DownloadFileCompleted += new AsyncCompletedEventHandler(OnSelfUpdateDownloaded);

                // Removing an earlier update.exe means a file from a previous attempt cannot be
                // left at this path.
                if (File.Exists(tmpDir + "\\update.exe"))
                {
                    File.Delete(tmpDir + "\\update.exe");
                }

                client.Headers.Add("user-agent", "Mozilla/5.0 (Windows NT 6.1) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/41.0.2228.0 Safari/537.36");
                client.DownloadFileAsync(new Uri(updateURL), tmpDir + "\\update.exe");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reports progress to the form as text such as "Download [42%]".
        /// </summary>
        private void OnProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            frm.SetStatus("Download [" + e.ProgressPercentage + "%]");
        }

        private void OnSelfUpdateDownloaded(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                // The installer runs only when the download finished without cancellation or error
                // and the file exists; then this process ends with exit code 0. Otherwise nothing
                // happens and the program keeps running.
                if (!e.Cancelled && e.Error == null && File.Exists(tmpDir + "\\update.exe"))
                {
                    Process.Start(tmpDir + "\\update.exe");
                    Environment.Exit(0);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Checks for an update for the application
        /// </summary>
        public void CheckForUpdate()
        {
            try
            {
                client = new AutomaticDecompressionWebClient();

                // Both flags 0 means a direct connection. UseDefaultProxy 1 keeps the default
                // proxy and sends the Windows credentials. Otherwise UseOtherProxy 1 uses the
                // form's address, user name and password. If both flags are 1, the default proxy
                // wins.
                if (frm.UseOtherProxy == 0 && frm.UseDefaultProxy == 0)
                {
                    client.UseDefaultCredentials = false;
                    client.Proxy = null;
                }
                else
                {
                    if (frm.UseDefaultProxy == 1)
                    {
                        client.UseDefaultCredentials = true;
                    }
                    else if (frm.UseOtherProxy == 1)
                    {
                        // The false argument sends even local addresses through this proxy.
                        WebProxy proxy = new WebProxy(frm.ProxyAddress, false);
                        NetworkCredential proxyCredentials = new NetworkCredential(frm.ProxyUser, frm.ProxyPassword);
                        proxy.Credentials = proxyCredentials;
                        client.Proxy = proxy;
                    }
                }

                client.Headers.Add("user-agent", "Mozilla/5.0 (Windows NT 6.1) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/41.0.2228.0 Safari/537.36");

                string html = null;
                Regex regex = null;
                string latestVersion = null;
                bool fallbackToWebsite = false;

                bool isEmptyFileOnline = RemoteFileExists(EmptyTestFileUrl);

                if (isEmptyFileOnline == true)
                {
                    //version checking and download via afpau server
                    try
                    {
                        // The dl=1 query returns the automatic-download permission, and only the
                        // exact trimmed reply "1" enables it.
                        string automaticDownloadFlag = client.DownloadString(LatestVersionScriptUrl + "&dl=1").Trim();
                        if (automaticDownloadFlag == "1")
                        {
                            mayAutomaticallyDownloadAndUpdate = true;
                        }

                        html = client.DownloadString(LatestVersionScriptUrl).Trim();
                        regex = new Regex(LatestVersionScriptRegex, RegexOptions.IgnoreCase);
                        MatchCollection matches = regex.Matches(html);
                        // matches[0] throws when the reply contains no version, which sets
                        // fallbackToWebsite.
                        Match m = matches[0];
                        latestVersion = m.Value;
                    }
                    catch (Exception) { fallbackToWebsite = true; }
                }
                // Reached when the probe failed or the script path threw. If the page download or
                // the match fails too, the outer catch ends the check silently.
                if (isEmptyFileOnline == false || fallbackToWebsite == true)
                {
                    //version checking and download via the product website
                    html = client.DownloadString(LatestVersionWebsiteUrl);
                    regex = new Regex(LatestVersionWebsiteRegex, RegexOptions.IgnoreCase);
                    MatchCollection matches = regex.Matches(html);
                    Match m = matches[0];
                    latestVersion = m.Value.Replace("Current Version: ", "").Replace("</b>", "");
                }

                bool is_outdated = false;

                // is_outdated starts as false because CompareVersionStrings can only set it to
                // true.
                CompareVersionStrings(AssemblyVersion, latestVersion, ref is_outdated);

                bool doUpdate = false;

                if (is_outdated == true)
                {
                    string downloadURL = null;

                    // The first host that answers OK to a HEAD request supplies the download URL.
                    // If neither does, doUpdate stays false and a Yes answer opens the product
                    // page instead.
                    if (RemoteFileExists(GetDownloadURLServer1(latestVersion)))
                    {
                        downloadURL = GetDownloadURLServer1(latestVersion);
                        doUpdate = true;
                    }
                    else if (RemoteFileExists(GetDownloadURLServer2(latestVersion)))
                    {
                        downloadURL = GetDownloadURLServer2(latestVersion);
                        doUpdate = true;
                    }


                    // Both language branches behave the same way. Yes downloads automatically only
                    // when an installer was found and the server allowed it; otherwise it opens
                    // the product page and exits. No does nothing.
                    if (german == false)
                    {
                        DialogResult dialogResult = MessageBox.Show("A new update is available at www.updates.example, download now?", "New version available!", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                        if (dialogResult == DialogResult.Yes)
                        {
                            if (doUpdate == true && mayAutomaticallyDownloadAndUpdate == true)
                            {
                                UpdateApplication(downloadURL);
                            }
                            else
                            {
                                Process.Start(LatestVersionWebsiteUrl);
                                Environment.Exit(0);
                            }
                        }
                    }
                    else
                    {
                        DialogResult dialogResult = MessageBox.Show("Ein neues Update ist auf www.updates.example verfügbar, soll das Update heruntergeladen werden?", "Neue Version verfügbar!", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                        if (dialogResult == DialogResult.Yes)
                        {
                            if (doUpdate == true && mayAutomaticallyDownloadAndUpdate == true)
                            {
                                UpdateApplication(downloadURL);
                            }
                            else
                            {
                                Process.Start(LatestVersionWebsiteUrl);
                                Environment.Exit(0);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                //Error
            }
        }

        #region Download URL Helpers
        private string GetDownloadURLServer2(string latestVer)
        {
            return "http://dl1.updates.example/flash-updater/Alternative-Flash-Player-Auto-Updater-" + latestVer + "-Setup.exe";
        }
        /// <summary>
        /// Host tried first for the installer, using the same file-name pattern as the second.
        /// </summary>
        private string GetDownloadURLServer1(string latestVer)
        {
            return "http://updates.example/downloads/flash-updater/Alternative-Flash-Player-Auto-Updater-" + latestVer + "-Setup.exe";
        }
        #endregion
    }
}
