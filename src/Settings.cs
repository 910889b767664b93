/*
 * Holds configuration as public fields, with no methods. Default-prefixed fields carry preset
 * values, and the unprefixed fields hold the current ones, which stay at 0 or null until a caller
 * fills them in.
 */
namespace FlashPlayerUpdater {
  public class Settings {
    /// <summary>
    /// Flags and counts are ints, so 1 means on and 0 means off. Default fields without an
    /// initializer start at 0, so their preset is off.
    /// </summary>
    public int DefaultCheckEveryHours = 1;
    public int DefaultCheckInterval = 2;
    public int DefaultIgnoreFfFlashPlayer;
    public int DefaultIgnoreIeFlashPlayer;
    public int DefaultKeepLatestInstallers;
    public int DefaultNoUserInteractionForInstallation;
    public int DefaultOverrideSettings;
    public int DefaultSelfUpdateCheckAtStart = 1;
    public int DefaultShowTrayIconOnStart = 1;
    public int DefaultStartInvisible;
    public int DefaultUpdateCheckAtStart = 1;
    public int DefaultUseCustomRetrievalPath;
    public int DefaultUseDefaultProxy = 1;
    public int DefaultUseOtherProxy;
    /// <summary>
    /// Unlike the Default fields above, these get no initializer. Ints start at 0 and strings such
    /// as the paths and proxy credentials start null.
    /// </summary>
    public int CheckEveryHours;
    public int CheckInterval;
    public string CustomRetrievalPath;
    public int IgnoreFfFlashPlayer;
    public int IgnoreIeFlashPlayer;
    public int KeepLatestInstallers;
    public int NoUserInteractionForInstallation;
    public int OverrideSettings;
    public string OverrideSettingsPath;
    public char[] PasChars;
    public int SelfUpdateCheckAtStart;
    public int ShowTrayIconOnStart;
    public int StartInvisible;
    public int UpdateCheckAtStart;
    public int UseCustomRetrievalPathEnabled;
    public string ProxyAddress;
    public string ProxyPassword;
    public string ProxyUser;
    public int UseDefaultProxy;
    public int UseOtherProxy;
  }
}
