/*
 * Describes one firmware upgrade for a device, taken either from server firmware info or from a
 * local file path. Each constructor sets only one of the two. InstallFromLocalFile is true exactly
 * when the path constructor was used, because that constructor rejects null or blank paths.
 */
using Axis.Core.Contracts;
using Axis.Web.FirmwareLegacy;

namespace CameraCompanion.Devices.Firmware
{
    public class FirmwareUpgradeInfo
    {
        public FirmwareUpgradeInfo(Device device, FirmwareInfo firmwareInfo)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNull(firmwareInfo);

            Device = device;

            FirmwareInfo = firmwareInfo;
        }

        public FirmwareUpgradeInfo(Device device, string firmwarePath)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNullOrWhiteSpace(firmwarePath);

            Device = device;

            LocalFirmwarePath = firmwarePath;
        }

        public Device Device { get; }

        public FirmwareInfo FirmwareInfo { get; }

        public string LocalFirmwarePath { get; }

        public bool InstallFromLocalFile => LocalFirmwarePath != null;
    }
}
