/*
 * Groups the recorder CGI paths used by the info request builder with the response element names
 * read by the info parser.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.NvrInformation
{
    internal class NvrInfoConstants
    {
        /// <summary>
        /// Each path is appended by the shared recorder URI builder to the recorder's base address.
        /// </summary>
        public const string GetSerialCgiPath = "/axis-cgi/nvr/system/getserialnumber.cgi";
        public const string GetVersionCgiPath = "/axis-cgi/nvr/system/version.cgi";
        public const string GetHardwareCgiPath = "/axis-cgi/nvr/system/gethardwareid.cgi";

        public const string HardwareIdElement = "HardwareID";
        public const string SerialNumberElement = "SerialNumber";
        public const string FirmwareVersionElement = "FirmwareVersion";
    }
}
