/*
 * Shared static values: the product name for registry and license use, a rearm limit of 10, and
 * the title and text of the message shown when the grace period has expired.
 */
namespace FlashPlayerUpdater.global
{
  class GlobalSettings
  {
    public static string ProductNameRegistry = "Alternative Flash Player Auto-Updater";
    public static string ProductNameLicense = "Alternative Flash Player Auto-Updater";
    public static int RearmLimit = 10;

    public static string MessageTextGraceExpired =
      "Internet connection is required for license validation.";

    public static string MessageTitleGraceExpired = "Internet connection required";
  }
}
