using Axis.Core.Contracts;
using Axis.Web.FirmwareLegacy;
using System;

namespace CameraCompanion.Devices.ProductInfo
{
    /// <summary>
    /// Represents a device model
    /// </summary>
    public class DeviceModelInfo : IEquatable<DeviceModelInfo>
    {
        /// <summary>
        /// Device, model name and firmware version must not be null; the product type is a value
        /// type and has no check.
        /// </summary>
        public DeviceModelInfo(Device device, string modelName, FirmwareVersion firmwareVersion, ProductType productType)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNull(modelName, nameof(modelName));
            Parameter.RequiresNotNull(firmwareVersion, nameof(firmwareVersion));
            this.Device = device;
            this.ModelName = modelName;
            this.ProductType = productType;
            this.FirmwareVersion = firmwareVersion;
        }

        /// <summary>
        /// Gets the device.
        /// </summary>
        public Device Device { get; }

        /// <summary>
        /// Gets the model name.
        /// </summary>
        public string ModelName { get; }

        /// <summary>
        /// Gets the firmware version.
        /// </summary>
        public FirmwareVersion FirmwareVersion { get; }

        /// <summary>
        /// Gets the product type.
        /// </summary>
        public ProductType ProductType { get; }

        /// <summary>
        /// Equals operator overload.
        /// </summary>
        /// <param name="left">The left instance.</param>
        /// <param name="right">The right instance.</param>
        public static bool operator ==(DeviceModelInfo left, DeviceModelInfo right)
        {
            return Equals(left, right);
        }

        /// <summary>
        /// Not-Equals operator overload.
        /// </summary>
        /// <param name="left">The left instance.</param>
        /// <param name="right">The right instance.</param>
        public static bool operator !=(DeviceModelInfo left, DeviceModelInfo right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// DeviceModel specific equals method
        /// </summary>
        /// <param name="other"></param>
        public bool Equals(DeviceModelInfo other)
        {
            // Null is never equal to an instance.
            return other != null && Device.Equals(other.Device);
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            return Equals(obj as DeviceModelInfo);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            return Device.GetHashCode();
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            // Displays as the serial number of the device.
            return Device.SerialNumber;
        }
    }
}
