/*
 * Immutable NVR description built from a device's model names, Device, address, firmware version,
 * hardware ID and directly connected devices, with the address passed on to NvrInfoBase. The
 * constructor rejects null for every argument and a blank or whitespace-only address, throwing
 * before any property of this class is set.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info
{
    using System.Collections.Generic;

    using Axis.Core.Contracts;
    using Telvonex.Firmware.FirmwareInfo;
    using Axis.Web.Firmware;

    using CameraCompanion.Devices;
    using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers;

    public class SystemDeviceNvrInfo : NvrInfoBase
    {
        public SystemDeviceNvrInfo(string modelName, string modelFullName, Device nvrDevice, string address, FirmwareVersion firmwareVersion, HardwareId hardwareId, IEnumerable<DirectlyConnectedDevice> directlyConnectedDevices)
            : base(address)
        {
            // Model names are checked only for null, so empty strings are accepted.
            Parameter.RequiresNotNull(modelName, nameof(modelName));
            Parameter.RequiresNotNull(modelFullName, nameof(modelFullName));
            Parameter.RequiresNotNull(nvrDevice, nameof(nvrDevice));
            Parameter.RequiresNotNullOrWhiteSpace(address, nameof(address));
            Parameter.RequiresNotNull(firmwareVersion, nameof(firmwareVersion));
            Parameter.RequiresNotNull(hardwareId, nameof(hardwareId));
            Parameter.RequiresNotNull(directlyConnectedDevices, nameof(directlyConnectedDevices));

            ModelName = modelName;
            ModelFullName = modelFullName;
            NvrDevice = nvrDevice;
            FirmwareVersion = firmwareVersion;
            HardwareId = hardwareId;
            DirectlyConnectedDevices = directlyConnectedDevices;
        }

        public Device NvrDevice { get; }
        public string ModelName { get; }
        public string ModelFullName { get; }
        public FirmwareVersion FirmwareVersion { get; }
        public HardwareId HardwareId { get; }
        /// <summary>
        /// The sequence is stored as passed, without materializing it, so a lazy query given to the
        /// constructor runs again on each enumeration.
        /// </summary>
        public IEnumerable<DirectlyConnectedDevice> DirectlyConnectedDevices { get; }
    }
}
