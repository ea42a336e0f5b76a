/*
 * Pairs a device's model info with the newest firmware found for it.
 */
namespace CameraCompanion.Devices.Firmware
{
    using Axis.Core.Contracts;
    using CameraCompanion.Devices.ProductInfo;
    using Axis.Web.FirmwareLegacy;

    public class FirmwareUpgradeDevice : DeviceModelInfo
    {
        /// <summary>
        /// Copies every field of deviceModelInfo into the base. A null deviceModelInfo throws while
        /// those fields are read, before latestFirmware is checked.
        /// </summary>
        public FirmwareUpgradeDevice(DeviceModelInfo deviceModelInfo, FirmwareInfo latestFirmware) : base(deviceModelInfo.Device, deviceModelInfo.ModelName, deviceModelInfo.FirmwareVersion, deviceModelInfo.ProductType)
        {
            Parameter.RequiresNotNull(latestFirmware);
            
            LatestFirmwareVersion = latestFirmware;
        } 

        public FirmwareInfo LatestFirmwareVersion { get; }
    }
}
