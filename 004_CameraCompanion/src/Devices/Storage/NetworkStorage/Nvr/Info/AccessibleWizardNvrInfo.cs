/*
 * Immutable snapshot of a recorder on the wizard path: model name, firmware, hardware id, the
 * recorder device and its attached devices, plus the address in NvrInfoBase. Unlike
 * AccessibleDeviceNvrInfo it has no full name or network share, and the constructor rejects a null
 * for every argument.
 */
using System.Collections.Generic;
using Axis.Core.Contracts;
using Telvonex.Firmware.FirmwareInfo;
using Axis.Web.FirmwareLegacy;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info
{
    public class AccessibleWizardNvrInfo : NvrInfoBase
    {
        public AccessibleWizardNvrInfo(
            string modelName,
            Device nvrDevice,
            string address,
            FirmwareVersion firmwareVersion,
            HardwareId hardwareId,
            IEnumerable<DirectlyConnectedDevice> connectedDevices) : base(address)
        {
            Parameter.RequiresNotNull(modelName);
            Parameter.RequiresNotNull(nvrDevice);
            Parameter.RequiresNotNull(firmwareVersion);
            Parameter.RequiresNotNull(hardwareId);
            // The base constructor has already checked address for null, and this adds the
            // whitespace rule, so a blank address also fails.
            Parameter.RequiresNotNullOrWhiteSpace(address);
            Parameter.RequiresNotNull(connectedDevices);

            ModelName = modelName;
            NvrDevice = nvrDevice;
            FirmwareVersion = firmwareVersion;
            HardwareId = hardwareId;
            DirectlyConnectedDevices = connectedDevices;
        }

        public string ModelName { get; }
        public FirmwareVersion FirmwareVersion { get; }
        public HardwareId HardwareId { get; }
        public Device NvrDevice { get; }
        public IEnumerable<DirectlyConnectedDevice> DirectlyConnectedDevices { get; }
    }
}
