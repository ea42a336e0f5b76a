/*
 * Value object for one recorder storage volume, identified by storage id, MAC address and a
 * maximum age, so it can serve as a key in dictionaries and sets. The constructor rejects a blank
 * id or MAC and a negative age, and equality and hashing use the same three fields.
 */
using System;
using Axis.Core.Contracts;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info
{
    public class NvrStorageVolumeInfo : IEquatable<NvrStorageVolumeInfo>
    {
        public NvrStorageVolumeInfo(string storageId, string macAddress, int maxAge)
        {
            Parameter.RequiresNotNullOrWhiteSpace(storageId);
            Parameter.RequiresNotNullOrWhiteSpace(macAddress);
            Parameter.Requires(maxAge >= 0);

            StorageId = storageId;
            MacAddress = macAddress;
            MaxAge = maxAge;
        }

        public string StorageId { get; }
        public string MacAddress { get; }
        public int MaxAge { get; }

        public bool Equals(NvrStorageVolumeInfo other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // string.Equals is ordinal and case-sensitive, so MAC addresses that differ only in
            // letter case are unequal.
            return string.Equals(StorageId, other.StorageId) &&
                   string.Equals(MacAddress, other.MacAddress) &&
                   MaxAge == other.MaxAge;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Requires the exact same type, so an instance of a derived type never equals a plain
            // one.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((NvrStorageVolumeInfo)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // If the strings hashed to 1 and 2 and MaxAge were 3: 1*397 ^ 2 = 399, 399*397 =
                // 158403, 158403 ^ 3 = 158400. Unchecked lets the products wrap instead of
                // throwing.
                return (((StorageId != null 
                             ? StorageId.GetHashCode()
                             : 0) * 397) ^ (MacAddress != null
                                                ? MacAddress.GetHashCode()
                                                : 0)) * 397 ^ MaxAge;
            }
        }
    }
}
