/*
 * Describes storage on a recorder device as a usable storage option. It is built either from a
 * selected recorder, looking up this camera's entry on it by serial number, or from explicit
 * values. Equality compares only the recorder device, while the hash comes from the fixed DiskId.
 * All instances therefore share one hash code, and hashed collections fall back to Equals on the
 * device.
 */
using Axis.Core.Contracts;
using System;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage
{
    public class NvrDeviceStorageInfo : UsableStorageInformation, IEquatable<NvrDeviceStorageInfo>, IStorageInformationWithNvrDevice
    {
        public NvrDeviceStorageInfo(SelectableNvr selectedNvr, string deviceSerialNumber)
        {
            Parameter.RequiresNotNull(selectedNvr);
            Parameter.RequiresNotNullOrWhiteSpace(deviceSerialNumber);

            NvrDevice = selectedNvr.NvrDevice;
            Name = selectedNvr.Name;
            // A null result here makes IsDeviceInstalledOnNvr false.
            NvrStorageDevice = selectedNvr.GetDeviceOnNvr(deviceSerialNumber);
            TotalCapacityInMB = selectedNvr.StorageCapacityInMB;
            MaxDevices = selectedNvr.MaxDevices;
        }

        public NvrDeviceStorageInfo(
            Device nvrDevice,
            string name,
            NvrListedStorageDevice nvrListedStorageDevice,
            int totalCapacityInMB,
            int maxDevices)
        {
            Parameter.RequiresNotNull(nvrDevice);
            Parameter.RequiresNotNullOrWhiteSpace(name);

            // This overload does not check nvrListedStorageDevice, so a null entry is accepted and
            // reports the camera as not installed on the recorder.
            NvrDevice = nvrDevice;
            Name = name;
            NvrStorageDevice = nvrListedStorageDevice;
            TotalCapacityInMB = totalCapacityInMB;
            MaxDevices = maxDevices;
        }

        public Device NvrDevice { get; }

        /// <summary>
        /// This is how CC17 used to identify a network share, since this is by design to list network shares in the UI, 
        /// we hard code it to network share for backwards compatibility reasons.
        /// </summary>
        public override string DiskId => "NetworkShare";

        public string Name { get; }

        public override string StoragePresentationText => Name;

        public NvrListedStorageDevice NvrStorageDevice { get; }

        public int TotalCapacityInMB { get; }

        public int MaxDevices { get; }

        public bool IsDeviceInstalledOnNvr => NvrStorageDevice != null;

        public static bool operator ==(NvrDeviceStorageInfo first, NvrDeviceStorageInfo second)
        {
            return Equals(first, second);
        }

        public static bool operator !=(NvrDeviceStorageInfo first, NvrDeviceStorageInfo second)
        {
            return !Equals(first, second);
        }

        public bool Equals(NvrDeviceStorageInfo other)
        {
            // This == goes through the overloaded operator, which calls the static object.Equals,
            // so a null other yields false without recursing back here.
            if (other == null)
            {
                return false;
            }

            return NvrDevice.Equals(other.NvrDevice);
        }

        public override int GetHashCode()
        {
            return DiskId.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as NvrDeviceStorageInfo);
        }
    }
}
