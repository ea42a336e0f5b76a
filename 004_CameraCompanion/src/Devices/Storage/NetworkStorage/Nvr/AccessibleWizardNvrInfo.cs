namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr
{
    using System.Collections.Generic;

    using Axis.Core.Contracts;
    using Telvonex.Firmware.FirmwareInfo;
    using Axis.Web.Firmware;

    /// <summary>
    /// An accessible IP Setup wizard NVR.
    /// </summary>
    public class AccessibleWizardNvrInfo : NvrInfoBase
    {
        /// <summary> Initializes a new instance of the <see cref="AccessibleWizardNvrInfo"/> class.</summary>
        /// <param name="modelName">The model name.</param>
        /// <param name="nvrDevice"> The nvr device.</param>
        /// <param name="address">The address.</param>
        /// <param name="firmwareVersion"> The firmware version.</param>
        /// <param name="hardwareId"> The hardware id.</param>
        /// <param name="connectedDevices"> The connected devices.</param>
        public AccessibleWizardNvrInfo(string modelName, Device nvrDevice, string address, FirmwareVersion firmwareVersion, HardwareId hardwareId, IEnumerable<Device> connectedDevices)
            : base(address)
        {
            // All arguments must be non-null; a null value throws before any property is set.
            Parameter.RequiresNotNull(modelName, nameof(modelName));
            Parameter.RequiresNotNull(nvrDevice, nameof(nvrDevice));
            Parameter.RequiresNotNull(firmwareVersion, nameof(firmwareVersion));
            Parameter.RequiresNotNull(hardwareId, nameof(hardwareId));
            // The address must also be non-blank, which is stricter than the base class, where
            // only null is rejected.
            Parameter.RequiresNotNullOrWhiteSpace(address, nameof(address));
            Parameter.RequiresNotNull(connectedDevices, nameof(connectedDevices));

            this.ModelName = modelName;
            this.NvrDevice = nvrDevice;
            this.FirmwareVersion = firmwareVersion;
            this.HardwareId = hardwareId;
            // Stored as given, not copied, so a lazy sequence is evaluated again each time the
            // property is enumerated.
            this.DirectlyConnectedDevices = connectedDevices;
        }

        /// <summary>
        /// Gets the model name.
        /// </summary>
        public string ModelName { get; }

        /// <summary>
        /// Gets the NVR firmware version.
        /// </summary>
        public FirmwareVersion FirmwareVersion { get; }

        /// <summary>
        /// Gets the NVR hardware id.
        /// </summary>
        public HardwareId HardwareId { get; }

        /// <summary>
        /// Gets the NVR Device.
        /// </summary>
        public Device NvrDevice { get; }

        /// <summary>
        /// Gets the directly connected devices.
        /// </summary>
        public IEnumerable<Device> DirectlyConnectedDevices { get; }
    }
}
