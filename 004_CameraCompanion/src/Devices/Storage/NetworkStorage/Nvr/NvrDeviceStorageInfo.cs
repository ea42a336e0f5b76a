/*
 * Describes a selected NVR as the storage target for one camera. It copies the NVR device, name,
 * capacity and device limit, and it looks up the camera's entry on that NVR by serial number.
 * Equality depends on the NVR device alone, so two instances built for different cameras on the
 * same NVR compare equal.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr
{
    using System;
    using Axis.Core.Contracts;

    public class NvrDeviceStorageInfo
        : UsableStorageInformation, IEquatable<NvrDeviceStorageInfo>
    {
        public NvrDeviceStorageInfo(SelectableNvr selectedNvr, string deviceSerialNumber)
        {
            Parameter.RequiresNotNull(selectedNvr);
            Parameter.RequiresNotNullOrWhiteSpace(deviceSerialNumber);

            this.NvrDevice = selectedNvr.NvrDevice;
            this.StoragePresentationText = selectedNvr.Name;
            this.ListedNvrDevice = selectedNvr.GetDeviceOnNvr(deviceSerialNumber);
            this.TotalCapacityInMB = selectedNvr.StorageCapacityInMB;
            this.MaxDevices = selectedNvr.MaxDevices;
        }

        public Device NvrDevice { get; }

        public override string DiskId => "NetworkShare";

        public override string StoragePresentationText { get; }

        public ListedNvrDevice ListedNvrDevice { get; }

        public int TotalCapacityInMB { get; }

        public int MaxDevices { get; }

        /// <summary>
        /// True only when the serial-number lookup in the constructor returned a non-null entry.
        /// </summary>
        public bool IsDeviceInstalledOnNvr => this.ListedNvrDevice != null;

        public static bool operator ==(NvrDeviceStorageInfo first, NvrDeviceStorageInfo second)
        {
            return object.Equals(first, second);
        }

        public static bool operator !=(NvrDeviceStorageInfo first, NvrDeviceStorageInfo second)
        {
            return !object.Equals(first, second);
        }

        public bool Equals(NvrDeviceStorageInfo other)
        {
            // The check other != null uses the overloaded operator. That operator calls
            // object.Equals, which settles a null argument by reference without calling back into
            // this method.
            return other != null && this.NvrDevice.Equals(other.NvrDevice);
        }

        public override int GetHashCode()
        {
            // DiskId is the same constant for every instance, so all instances share one hash
            // code. This stays consistent with equality based on NvrDevice.
            return this.DiskId.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as NvrDeviceStorageInfo);
        }
    }
}
