/*
 * Main window that loads settings, prepares the updater and shows the license state. The settings
 * file next to the executable wins; otherwise the one in the per-user application data folder is
 * used. Defaults come from the Default-prefixed fields of Settings, and file lines overwrite them.
 * The update check runs only once the window is first shown, not during construction. The proxy
 * values are exposed read-only through properties of the form, and the form itself is passed to
 * Updater.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace FlashPlayerUpdater
{
    public partial class Form1 : Form
    {
        private const string autoupdaterName = "Alternative Flash Player Auto-Updater";
        private const string AppSettingsFile = "Flash Player Auto-Updater.settings";

        private Settings settings;
        private Updater updater;
        private LicenseManager licenseManager = new LicenseManager();

        /// <summary>
        /// These read the settings object, which the constructor fills before Updater receives the
        /// form, so they are never reached with settings still null.
        /// </summary>
        public int UseOtherProxy { get { return settings.UseOtherProxy; } }
        public int UseDefaultProxy { get { return settings.UseDefaultProxy; } }
        public string ProxyAddress { get { return settings.ProxyAddress; } }
        public string ProxyUser { get { return settings.ProxyUser; } }
        public string ProxyPassword { get { return settings.ProxyPassword; } }

        public Form1(string[] args, string startupPath)
        {
            InitializeComponent();

            string AppSettingsFilePath = Application.StartupPath + "\\" + AppSettingsFile;
            // No existence check is needed for this fallback path: LoadSettings returns pure
            // defaults when the file is missing.
            if (!File.Exists(AppSettingsFilePath))
                AppSettingsFilePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + autoupdaterName + "\\" + AppSettingsFile;
            settings = LoadSettings(AppSettingsFilePath);

            updater = new Updater(this);
            // For example, an installed UI culture named "German (Germany)" or the argument
            // "-german" both set the flag.
            updater.german = CultureInfo.InstalledUICulture.EnglishName.ToUpperInvariant().Contains("GERMAN") || args.Contains("-german");

            licenseManager.LoadLicense();
            if (licenseManager.licenseIsValid())
                licenseLabel.Text = "License: valid (" + licenseManager.localLicense.customer_name + ")";
            else
                licenseLabel.Text = "License: not valid";

            // Because this runs on Shown, constructing the form alone never contacts the network;
            // Show must be called.
            Shown += delegate
            {
                if (settings.SelfUpdateCheckAtStart == 1)
                    updater.CheckForUpdate();
            };
        }

        /// <summary>
        /// Writes the text into the status line
        /// </summary>
        public void SetStatus(string text)
        {
            statusLabel.Text = text;
        }

        /// <summary>
        /// Reads one Key=Value a line; a field whose key is missing or whose number is bad keeps its Default* value
        /// </summary>
        private static Settings LoadSettings(string path)
        {
            Settings settings = new Settings();
            // For a field X, a public field named "DefaultX" supplies its start value. For
            // example, DefaultProxyAddress seeds ProxyAddress.
            foreach (FieldInfo field in typeof(Settings).GetFields())
            {
                FieldInfo defaultField = typeof(Settings).GetField("Default" + field.Name);
                if (defaultField != null)
                    field.SetValue(settings, defaultField.GetValue(settings));
            }

            if (!File.Exists(path))
                return settings;

            foreach (string line in File.ReadAllLines(path))
            {
                int separator = line.IndexOf('=');
                // separator > 0 demands a non-empty key, so "=x" and lines without '=' are
                // skipped. So is a key that names no field, matched case-sensitively.
                FieldInfo field = separator > 0 ? typeof(Settings).GetField(line.Substring(0, separator)) : null;
                if (field == null)
                    continue;

                string value = line.Substring(separator + 1);
                int number;
                // Any field that is neither string nor char[] is set only when the text parses as
                // an invariant integer. "7" gives 7, while "abc" leaves the default in place.
                if (field.FieldType == typeof(string))
                    field.SetValue(settings, value);
                else if (field.FieldType == typeof(char[]))
                    field.SetValue(settings, value.ToCharArray());
                else if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                    field.SetValue(settings, number);
            }
            return settings;
        }
    }
}
