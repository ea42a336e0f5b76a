/*
 * Builds the NVR date and time request URIs by pairing a CGI path with a parameter dictionary and
 * handing both to the shared NVR request builder. Setting the clock and setting the time zone use
 * the same setdatetime path and differ only in the parameters sent.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.DateTime
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Threading.Tasks;

    using Axis.Vapix;

    internal class NvrDateTimeRequestBuilder : INvrDateTimeRequestBuilder
    {
        private readonly INvrRequestBuilder nvrRequestBuilder;

        public NvrDateTimeRequestBuilder(INvrRequestBuilder nvrRequestBuilder)
        {
            this.nvrRequestBuilder = nvrRequestBuilder;
        }

        public Task<Uri> CreateSetDateTimeRequestAsync(Device device, DateTime dateTime)
        {
            return this.nvrRequestBuilder.BuildUriAsync(device, "/axis-cgi/nvr/system/setdatetime.cgi", CreateSetDateTimeCgiParameters(dateTime));
        }
        
        public Task<Uri> CreateSetTimeZoneAndDaylightSavingRequestAsync(Device device, string timeZone, bool isDaylightSavingEnabled)
        {
            return this.nvrRequestBuilder.BuildUriAsync(device, "/axis-cgi/nvr/system/setdatetime.cgi", CreateSetTimeZoneAndDaylightSavingCgiParams(timeZone, isDaylightSavingEnabled));
        }

        public Task<Uri> CreateGetDateTimeRequestAsync(Device device)
        {
            // The read request carries no parameters, so null is passed in place of a dictionary.
            return this.nvrRequestBuilder.BuildUriAsync(device, "/axis-cgi/nvr/system/getdatetime.cgi", null);
        }

        private static IReadOnlyDictionary<string, string> CreateSetDateTimeCgiParameters(DateTime dateTime)
        {
            // Date and time are formatted with the invariant culture so digits and separators do
            // not follow the machine's locale. For example, 9:05:03 PM becomes 21:05:03, because
            // HH is the 24-hour clock. The DateTime is formatted as given, with no time zone
            // conversion.
            return new Dictionary<string, string>
            {
                { "date", dateTime.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) },
                { "time", dateTime.ToString("HH:mm:ss", CultureInfo.InvariantCulture) }
            };
        }

        private static IReadOnlyDictionary<string, string> CreateSetTimeZoneAndDaylightSavingCgiParams(string timeZone, bool isDaylightSavingEnabled)
        {
            // The boolean is sent as the word yes or no rather than true or false.
            return new Dictionary<string, string>
            {
                { "timezone", timeZone },
                { "daylightsaving", isDaylightSavingEnabled ? "yes" : "no" }
            };
        }
    }
}
