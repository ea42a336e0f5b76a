/*
 * CGI paths, query parameter names and .NET custom format strings for NVR date and time requests.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.DateTime
{
    internal static class NvrDateTimeRequestConstants
    {
        public const string NvrSetDateTimeCgiPath = "/axis-cgi/nvr/system/setdatetime.cgi";
        public const string NvrGetDateTimeCgiPath = "/axis-cgi/nvr/system/getdatetime.cgi";
        public const string TimeZoneParameterName = "timezone";
        public const string DateParameterName = "date";
        public const string TimeParameterName = "time";
        public const string DaylightSavingParameterName = "daylightsaving";
        /// <summary>
        /// The date format is a four-digit year, then month and day, joined by hyphens. HH in
        /// TimeFormat uses the 24-hour clock, so half past three in the afternoon renders as
        /// 15:30:00.
        /// </summary>
        public const string DateFormat = "yyyy-MM-dd";
        public const string TimeFormat = "HH:mm:ss";
    }
}
