/*
 * Immutable record that pairs a device's serial number and product type with its installed
 * firmware version and the newest firmware available for it. The constructor rejects a null serial
 * number or a null version of either kind. Product type is stored without a check.
 */
using Axis.Core.Contracts;
using Axis.Web.FirmwareLegacy;
using CameraCompanion.Devices.ProductInfo;

namespace CameraCompanion.Devices.Firmware.Private
{
    internal class FirmwareUpgradeDevice
    {
        public FirmwareUpgradeDevice(
            string serialNumber, FirmwareVersion currentFirmwareVersion, FirmwareInfo latestFirmwareVersion,
            ProductType productType)
        {
            Parameter.RequiresNotNull(serialNumber);
            Parameter.RequiresNotNull(currentFirmwareVersion);
            Parameter.RequiresNotNull(latestFirmwareVersion);

            SerialNumber = serialNumber;
            CurrentFirmwareVersion = currentFirmwareVersion;
            LatestFirmwareVersion = latestFirmwareVersion;
            ProductType = productType;
        }

        public string SerialNumber { get; }

        public FirmwareVersion CurrentFirmwareVersion { get; }

        public FirmwareInfo LatestFirmwareVersion { get; }

        public ProductType ProductType { get; }
    }
}
