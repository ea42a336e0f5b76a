/*
 * Combines network share storage information from the base class with the recorder device that
 * holds the share and a display name. Equality compares only the recorder device, while the hash
 * comes from the base DiskId. ToString formats the share to install and the device using the
 * invariant culture.
 */
using Axis.Core.Contracts;
using System;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage
{
    public class NvrShareStorageInfo : NetworkShareStorageInformation, IEquatable<NvrShareStorageInfo>, IStorageInformationWithNvrDevice
    {
        public NvrShareStorageInfo(Device nvrDevice, string name, NetworkShareInfo networkShareInfo) : base(networkShareInfo)
        {
            Parameter.RequiresNotNull(nvrDevice);

            NvrDevice = nvrDevice;
            // Unlike the device, the name is stored without a null check.
            Name = name;
        }

        public Device NvrDevice { get; }

        public string Name { get; }

        public static bool operator ==(NvrShareStorageInfo first, NvrShareStorageInfo second)
        {
            return Equals(first, second);
        }

        public static bool operator !=(NvrShareStorageInfo first, NvrShareStorageInfo second)
        {
            return !Equals(first, second);
        }

        public bool Equals(NvrShareStorageInfo other)
        {
            // A null other returns false; the overloaded == resolves through object.Equals, so it
            // does not recurse.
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
            return Equals(obj as NvrShareStorageInfo);
        }

        public override string ToString()
        {
            return FormattableString.Invariant($"NVR share {ShareToInstall} on NVR device {NvrDevice}.");
        }
    }
}
