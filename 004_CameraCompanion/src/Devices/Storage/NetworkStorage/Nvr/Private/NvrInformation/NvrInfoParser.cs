/*
 * Extracts single values from recorder info responses. Each method parses the text into a document
 * root and reads one named element as a string.
 */
using Axis.Web.Firmware;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.NvrInformation
{
    internal static class NvrInfoParser
    {
        /// <summary>
        /// Double quotes are stripped before the value becomes a FirmwareVersion. For example, a
        /// value of "1.2.3" wrapped in quotes becomes 1.2.3.
        /// </summary>
        public static FirmwareVersion ParseGetVersionResponse(string response)
        {
            var documentRoot = NvrResponseParser.GetDocumentRoot(response);
            var firmwareVersion =
                NvrResponseParser.GetKeyValueAsString(documentRoot, NvrInfoConstants.FirmwareVersionElement);

            return new FirmwareVersion(firmwareVersion.Replace("\"", string.Empty));
        }

        /// <summary>
        /// The serial and hardware-ID values are returned without any trimming or unquoting.
        /// </summary>
        public static string ParseGetSerialResponse(string response)
        {
            var documentRoot = NvrResponseParser.GetDocumentRoot(response);
            return NvrResponseParser.GetKeyValueAsString(documentRoot, NvrInfoConstants.SerialNumberElement);
        }

        public static string ParseGetHardwareIdResponse(string response)
        {
            var documentRoot = NvrResponseParser.GetDocumentRoot(response);
            return NvrResponseParser.GetKeyValueAsString(documentRoot, NvrInfoConstants.HardwareIdElement);
        }
    }
}
