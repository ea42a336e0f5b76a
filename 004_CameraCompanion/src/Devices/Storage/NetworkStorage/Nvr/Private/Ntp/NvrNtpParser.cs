/*
 * Interprets the recorder's NTP responses. Both methods first turn the raw text into a document
 * root through the shared response parser. They then look for named elements. A set response
 * counts as successful only when a general-success element is present. A get response yields the
 * configured address, or an empty string when NTP is off.
 */
using Axis.Core.Contracts;
using Axis.Core.Contracts.Private;
using Axis.Core.Logging;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.Ntp
{
    internal static class NvrNtpParser
    {
        /// <summary>
        /// These element names are matched against the recorder's response. A change here changes
        /// which responses count as success.
        /// </summary>
        private const string GeneralSuccessElementName = "GeneralSuccess";
        private const string GetNtpConfigurationSuccessElementName = "GetNtpConfigSuccess";
        private const string UseNtpElementName = "UseNTP";
        private const string NtpAddressElementName = "NTPAddress";


        /// <summary>
        /// If the success element is absent, the error details parsed from the same document are
        /// logged as a warning. An exception is then thrown, so callers never see a silent failure.
        /// </summary>
        public static void ParseSetNtpServerResponse(string response)
        {
            Parameter.RequiresNotNullOrWhiteSpace(response, nameof(response));

            var documentRoot = NvrResponseParser.GetDocumentRoot(response);

            if (!NvrResponseParser.IsNodePresent(documentRoot, GeneralSuccessElementName))
            {
                Log.Warn(NvrResponseParser.ParseErrorResponse(documentRoot));
                throw new NvrException("Set NTP configuration failed.");
            }
        }

        /// <summary>
        /// Blank input is rejected before parsing.
        /// </summary>
        public static string ParseGetNtpServerConfiguration(string response)
        {
            Parameter.RequiresNotNullOrWhiteSpace(response, nameof(response));

            var documentRoot = NvrResponseParser.GetDocumentRoot(response);

            NvrResponseParser.GetKeyValueAsString(documentRoot, GetNtpConfigurationSuccessElementName);

            // The comparison is an exact, case-sensitive string equality. A value of "yes" returns
            // the address, while "no", "Yes" or a missing value all fall through to an empty
            // string.
            if (NvrResponseParser.GetKeyValueAsString(documentRoot, UseNtpElementName) == "yes")
            {
                return NvrResponseParser.GetKeyValueAsString(documentRoot, NtpAddressElementName);
            }

            return string.Empty;
        }
    }
}
