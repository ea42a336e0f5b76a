/*
 * Model info for a recorder: the device, name, firmware and product type of DeviceModelInfo, plus
 * a hardware id. The base constructor runs first, and then the hardware id is checked for null and
 * stored.
 */
using Axis.Core.Contracts;
using Telvonex.Firmware.FirmwareInfo;
using Axis.Web.FirmwareLegacy;
using CameraCompanion.Devices.ProductInfo;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info
{
    public class NvrDeviceModelInfo : DeviceModelInfo
    {
        public NvrDeviceModelInfo(
            Device device,
            string modelName,
            FirmwareVersion firmwareVersion,
            ProductType productType,
            HardwareId hardwareId)
            : base(device, modelName, firmwareVersion, productType)
        {
            Parameter.RequiresNotNull(hardwareId);

            HardwareId = hardwareId;
        }

        public HardwareId HardwareId { get; }
    }
}
