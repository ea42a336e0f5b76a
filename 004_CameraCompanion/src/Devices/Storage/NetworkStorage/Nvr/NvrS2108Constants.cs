/*
 * Fixed identifiers for one recorder model: its short product name, its hardware id and the lowest
 * firmware version it supports.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr
{
    using Axis.Web.Firmware;

    internal class NvrS2108Constants
    {
        public const string ProductShortName = "ObbeVia Recorder";
        public const string HardwareId = "719";
        public static readonly FirmwareVersion LowestSupportNvrFirmwareVersion = new FirmwareVersion("1.00.00");
    }
}
