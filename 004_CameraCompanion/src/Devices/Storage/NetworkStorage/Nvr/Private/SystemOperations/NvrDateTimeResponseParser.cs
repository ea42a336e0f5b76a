/*
 * Static helpers for NVR system replies. One turns the numeric code in a general response into
 * exceptions, and the other reads the time zone, date, time and daylight-saving flag from a
 * date-time reply into an NvrDateAndTimeInfo.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.SystemOperations
{
    using System;
    using System.Xml.Linq;

    using Axis.Core.Contracts;
    using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;

    internal static class NvrDateTimeResponseParser
    {
        private const string GetDateTimeSuccess = "GetDateTimeSuccess";
        private const string TimeZone = "TimeZone";
        private const string Date = "Date";
        private const string Time = "Time";
        private const string DaylightSaving = "DaylightSaving";

        public static void VerifySystemResponseSuccessful(string response)
        {
            Parameter.RequiresNotNullOrWhiteSpace(response, nameof(response));

            var responseCode = NvrResponseParser.ParseGeneralResponse(response);
            // Codes map as follows: 0 passes, -1 and 10 raise NvrException, and 40, 60 and 110
            // raise NvrProtocolException. Any other code, for example 20, returns without error.
            switch (responseCode)
            {
                case 0:
                    // No error
                    break;

                case -1:
                case 10:
                    throw new NvrException("NVR returned error code:" + responseCode);

                case 40:
                case 60:
                case 110:
                    throw new NvrProtocolException("NVR returned error code:" + responseCode);

                default:
                    break;
            }
        }

        public static NvrDateAndTimeInfo ParseGetTimeAndDate(string response)
        {
            XElement root = NvrResponseParser.GetDocumentRoot(response);
            var getDateTimeSuccess = NvrResponseParser.GetKeyValueAsString(root, GetDateTimeSuccess);
            var timeZone = NvrResponseParser.GetKeyValueAsString(root, TimeZone);
            string date = NvrResponseParser.GetKeyValueAsString(root, Date);
            string time = NvrResponseParser.GetKeyValueAsString(root, Time);
            // The flag is true only when the value is exactly "yes"; any other text, including
            // "Yes" or "no", gives false.
            bool daylightSaving = NvrResponseParser.GetKeyValueAsString(root, DaylightSaving) == "yes";
            return new NvrDateAndTimeInfo(timeZone, date, time, daylightSaving);
        }
    }
}
