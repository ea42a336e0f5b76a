/*
 * Common base for upgrade requests, where equality means the same Device and ProductType. Neither
 * subclass overrides it, so a local-file request and a server request for one device compare
 * equal.
 */
namespace CameraCompanion.Devices.Firmware
{
    using System;
    using Axis.Core.Contracts;
    using CameraCompanion.Devices.ProductInfo;

    public abstract class FirmwareUpgradeInfoBase : IEquatable<FirmwareUpgradeInfoBase>
    {
        protected FirmwareUpgradeInfoBase(Device device, ProductType productType)
        {
            Parameter.RequiresNotNull(device);

            Device = device;
            ProductType = productType;
        }

        public Device Device { get; }

        public ProductType ProductType { get; }

        /// <summary>
        /// Static object.Equals handles nulls and identical references before calling the virtual
        /// Equals.
        /// </summary>
        public static bool operator ==(FirmwareUpgradeInfoBase left, FirmwareUpgradeInfoBase right) => Equals(left, right);

        public static bool operator !=(FirmwareUpgradeInfoBase left, FirmwareUpgradeInfoBase right) => !Equals(left, right);

        public bool Equals(FirmwareUpgradeInfoBase other) => 
            other != null &&
            Device.Equals(other.Device) &&
            ProductType == other.ProductType;

        public override bool Equals(object obj) => Equals(obj as FirmwareUpgradeInfoBase);

        /// <summary>
        /// Hashing only Device stays consistent with Equals, since equal instances share it.
        /// </summary>
        public override int GetHashCode() => Device.GetHashCode();
    }
}
