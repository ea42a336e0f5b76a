/*
 * Immutable snapshot of a recorder reached as a device: its model names, firmware, hardware id,
 * the share it exposes and the devices attached to its ports, plus the address kept by
 * NvrInfoBase. Only the address is checked, in the base constructor, and every other argument is
 * stored as given.
 */
using System.Collections.Generic;
using Telvonex.Firmware.FirmwareInfo;
using Axis.Web.FirmwareLegacy;
using Axis.Vapix.Shares;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info
{
    public class AccessibleDeviceNvrInfo : NvrInfoBase
    {
        public AccessibleDeviceNvrInfo(
            string modelName,
            string modelFullName,
            Device nvrDevice,
            string address,
            FirmwareVersion firmwareVersion,
            HardwareId hardwareId,
            IEnumerable<DirectlyConnectedDevice> directlyConnectedDevices,
            NetworkShare networkShare) : base(address)
        {
            ModelName = modelName;
            ModelFullName = modelFullName;
            NvrDevice = nvrDevice;
            FirmwareVersion = firmwareVersion;
            HardwareId = hardwareId;
            NetworkShare = networkShare;
            DirectlyConnectedDevices = directlyConnectedDevices;
        }

        public Device NvrDevice { get; }

        public string ModelName { get; }
        public string ModelFullName { get; }
        public FirmwareVersion FirmwareVersion { get; }
        public HardwareId HardwareId { get; }
        /// <summary>
        /// Holds the very enumerable passed in, so a lazy query would be re-run on each
        /// enumeration.
        /// </summary>
        public IEnumerable<DirectlyConnectedDevice> DirectlyConnectedDevices { get; }
        public NetworkShare NetworkShare { get; }
    }
}
