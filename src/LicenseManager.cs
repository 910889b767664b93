using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Runtime.InteropServices;

namespace FlashPlayerUpdater
{
    public class LicenseManager
    {
        public License localLicense;

        /// <summary>
        /// Checks if there is an internet connection
        /// </summary>
        [DllImport("wininet.dll")]
        private extern static bool InternetGetConnectedState(out int description, int reservedValue);

        /// <summary>
        /// Returns the license from the windows registry
        /// </summary>
        private string GetLicenseKeyFromRegistry()
        {
            try
            {
                string licenseKey = Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\lannoRel-coding\\Alternative Flash Player Auto-Updater\\Settings", "License", null).ToString();
                return licenseKey;
            }
            catch (Exception)
            {
                return (null);
            }
        }

        /// <summary>
        /// Gets the registered user from Windows Registry
        /// </summary>
        private string GetUserFromRegistry()
        {
            try
            {
                string userDomain = Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\lannoRel-coding\\Alternative Flash Player Auto-Updater\\Settings", "RegisteredUser", null).ToString();
                return userDomain;
            }
            catch (Exception)
            {
                return (null);
            }
        }

        /// <summary>
        /// Loads the license from the license server, only information avaiable from license are customer name, e-mail, license is valid or not, based on registry license
        /// </summary>

        public void LoadLicense()
        {
            bool localLicenseUsed = false;

            try
            {
                localLicense = new License();

                //check for license in registry
                if (!String.IsNullOrEmpty(GetLicenseKeyFromRegistry()))
                {
                    WebClient client = new WebClient();
                    client.UseDefaultCredentials = true;
                    client.Proxy = WebRequest.GetSystemWebProxy();
                    var json = client.DownloadString("https://updates.example/?edd_action=check_license&item_name=Alternative Flash Player Auto-Updater&license=" + GetLicenseKeyFromRegistry());
                    localLicense = JsonConvert.DeserializeObject<License>(json);

                    client.Dispose();
                }
            }
            catch (Exception)
            {
                localLicenseUsed = true;
            }
        }

        /// <summary>
        /// Checks license if it is valid
        /// </summary>
        public Boolean licenseIsValid()
        {
            try
            {
                if (localLicense.success == true && localLicense.license != "invalid")
                {
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns whether there is an Internet connection.
        /// </summary>
        public static bool IsInternetAvailable()
        {
            int desc;
            return InternetGetConnectedState(out desc, 0);
        }
    }
}
