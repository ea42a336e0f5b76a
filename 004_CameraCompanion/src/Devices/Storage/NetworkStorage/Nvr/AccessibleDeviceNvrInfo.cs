namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr
{
    using System.Collections.Generic;

    using Axis.Core.Contracts;
    using Telvonex.Firmware.FirmwareInfo;
    using Axis.Vapix.Shares;
    using Axis.Web.Firmware;

    /// <summary>
    /// An accessible device NVR.
    /// </summary>
    public class AccessibleDeviceNvrInfo : NvrInfoBase
    {
        /// <summary> Initializes a new instance of the <see cref="AccessibleDeviceNvrInfo"/> class.</summary>
        /// <param name="modelName">The model name.</param>
        /// <param name="modelFullName">The full model name.</param>
        /// <param name="nvrDevice"> The NVR device.</param>
        /// <param name="address">The address.</param>
        /// <param name="networkShare"> The network share.</param>
        /// <param name="firmwareVersion"> The firmware version.</param>
        /// <param name="hardwareId"> The hardware id.</param>
        /// <param name="connectedDevices"> The connected devices.</param>
        public AccessibleDeviceNvrInfo(string modelName, string modelFullName, Device nvrDevice, string address, FirmwareVersion firmwareVersion, HardwareId hardwareId, IEnumerable<Device> connectedDevices, NetworkShare networkShare)
            : base(address)
        {
            // Every argument is required, unlike InaccessibleNvrInfo, which carries only an
            // address.
            Parameter.RequiresNotNull(modelName, nameof(modelName));
            Parameter.RequiresNotNull(modelFullName, nameof(modelFullName));
            Parameter.RequiresNotNull(nvrDevice, nameof(nvrDevice));
            // Blank addresses are rejected here although the base constructor accepts them.
            Parameter.RequiresNotNullOrWhiteSpace(address, nameof(address));
            Parameter.RequiresNotNull(firmwareVersion, nameof(firmwareVersion));
            Parameter.RequiresNotNull(hardwareId, nameof(hardwareId));
            Parameter.RequiresNotNull(connectedDevices, nameof(connectedDevices));
            // The conversion service reads this share's address without a null check, so it must
            // be present.
            Parameter.RequiresNotNull(networkShare, nameof(networkShare));

            this.ModelName = modelName;
            this.ModelFullName = modelFullName;
            this.NvrDevice = nvrDevice; 
            this.FirmwareVersion = firmwareVersion;
            this.HardwareId = hardwareId;
            this.DirectlyConnectedDevices = connectedDevices;
            // The share is stored by reference, not copied, so this object exposes the caller's
            // instance.
            this.NetworkShare = networkShare;
        }

        /// <summary>
        /// Gets the NVR device.
        /// </summary>
        public Device NvrDevice { get; }

        /// <summary>
        /// Gets the model name.
        /// </summary>
        public string ModelName { get; } 

        /// <summary>
        /// Gets the model full name.
        /// </summary>
        public string ModelFullName { get; } 

        /// <summary>
        /// Gets the NVR firmware version.
        /// </summary>
        public FirmwareVersion FirmwareVersion { get; }

        /// <summary>
        /// Gets the NVR hardware id.
        /// </summary>
        public HardwareId HardwareId { get; }

        /// <summary>
        /// Gets the nvr network share connected to device directly.
        /// </summary>
        public NetworkShare NetworkShare { get; }

        /// <summary>
        /// Gets the directly connected devices.
        /// </summary>
        public IEnumerable<Device> DirectlyConnectedDevices { get; }
    }
}
