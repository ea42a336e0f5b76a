/*
 * Holds the application's registry subkey path, whose escaped backslashes separate nested keys.
 * Also holds the names of two notification values.
 */
namespace CameraCompanion.Common.Constants
{
    public static class RegistryConstants
    {
        public const string ApplicationKeyName = "Software\\Northwind Systems\\Northwind Companion";
        public const string TelemetryNotificationShownKeyName = "TelemetryNotificationShown";
        public const string SraDiscontinuedNotificationShownKeyName = "SraDiscontinuedNotificationShown";
    }
}
