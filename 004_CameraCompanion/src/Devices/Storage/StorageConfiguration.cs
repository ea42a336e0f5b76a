using Axis.Vapix.Disks;
using Axis.Vapix.Shares;
using CameraCompanion.Devices.Storage.NetworkStorage;

namespace CameraCompanion.Devices.Storage
{
    /// <summary>
    /// One storage of a camera as configured or to be configured: an SD card (a disk), a network
    /// share the camera knows (its disk and share), or a new share still to be added (its info).
    /// </summary>
    public class StorageConfiguration
    {
        public StorageConfiguration(Disk disk, bool hasDatabaseError)
        {
            Disk = disk;
            HasDatabaseError = hasDatabaseError;
        }

        public StorageConfiguration(Disk disk, NetworkShare networkShare, bool isAutoConfigurable, bool hasDatabaseError)
            : this(disk, hasDatabaseError)
        {
            NetworkShare = networkShare;
            IsAutoConfigurable = isAutoConfigurable;
            if (networkShare != null)
            {
                NetworkShareInfo = new NetworkShareInfo(networkShare.NiceName, networkShare.Address, networkShare.ShareName, networkShare.UserName, networkShare.Password);
            }
        }

        public StorageConfiguration(NetworkShareInfo networkShareInfo, bool isAutoConfigurable)
        {
            NetworkShareInfo = networkShareInfo;
            IsAutoConfigurable = isAutoConfigurable;
        }

        public Disk Disk { get; }

        public NetworkShare NetworkShare { get; }

        public NetworkShareInfo NetworkShareInfo { get; }

        public bool HasDatabaseError { get; }

        /// <summary>The share is on a NAS the program can set up itself (users, share, quota).</summary>
        public bool IsAutoConfigurable { get; }

        /// <summary>Days after which recordings are removed from the disk; null when not known.</summary>
        public int? CleanUpMaxAgeForDisk { get; set; }

        public string DiskId => Disk?.Id;

        public bool IsSDCard => Disk?.IsSDCard == true;

        public bool IsNetworkShare => NetworkShareInfo != null || Disk?.IsNetworkShare == true;

        /// <summary>The share is already known to the camera (not only described by its info).</summary>
        public bool IsConfigured => NetworkShare != null;

        public string Path => NetworkShareInfo == null ? null : $"//{NetworkShareInfo.Address}/{NetworkShareInfo.Path}";

        /// <summary>
        /// A storage whose disk answers and is neither failed, locked nor read-only: what is left
        /// (unmounted, database error, new share) the program mends by itself.
        /// </summary>
        public bool CanBeRepairedAutomatically()
        {
            if (Disk == null)
            {
                return NetworkShareInfo != null;
            }

            return Disk.Status != DiskStatus.Failed && Disk.Status != DiskStatus.Unavailable && !Disk.IsDiskLocked && !Disk.IsDiskReadOnly;
        }
    }
}
