/*
 * Fixed values for one recorder model: the lowest firmware version it accepts, its short product
 * name and its hardware id.
 */
using Axis.Web.FirmwareLegacy;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info
{
    internal class NvrS2108Constants
    {
        public static readonly FirmwareVersion LowestSupportNvrFirmwareVersion = new FirmwareVersion("1.00.00");

        public const string ProductShortName = "ObbeVia Recorder";
        public const string HardwareId = "719";
    }
}
