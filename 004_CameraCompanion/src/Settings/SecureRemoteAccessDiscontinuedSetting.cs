using Common.Settings;
using Common.Telemetry;
using System;
using System.Globalization;

namespace CameraCompanion.Settings
{
    /// <summary>
    /// Setting that contains the discontinuation date of the secure remote access feature.
    /// </summary>
    internal class SecureRemoteAccessDiscontinuedSetting : ApplicationReadOnlySetting<string>, ISecureRemoteAccessDiscontinuedSetting
    {
        public SecureRemoteAccessDiscontinuedSetting() : base("2023-04-01") { }

        private const string DateFormat = "yyyy-MM-dd";

        /// <summary>
        /// Convenience property for retrieving the date in a typed fashion.
        /// </summary>
        public DateTime ValueAsDateTime
        {
            // The value must match yyyy-MM-dd exactly under the invariant culture. Anything else
            // throws FormatException instead of returning a default.
            get
            {
                // Valid dates will be parsed. 
                if (DateTime.TryParseExact(Value, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dateTime))
                    return dateTime;

                // Date not valid.
                throw new FormatException($"Invalid date format \"{Value}\". Expected \"{DateFormat}\". ");
            }
        }

        /// <summary>
        /// Calls the base first, then reports the raw string value as an application-setting
        /// telemetry event.
        /// </summary>
        public override void OnReady()
        {
            base.OnReady();

            var trackData = TrackData.Create()
                .AddApplicationSetting("SecureRemoteAccessDiscontinuedSetting", Value);

            Track.Event(TelemetryCategory.ApplicationEvents, TelemetryLabel.ApplicationSetting, trackData);
        }
    }
}
