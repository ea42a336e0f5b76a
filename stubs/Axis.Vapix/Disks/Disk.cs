// Stand-in for the maker's Axis.Vapix disk API: one disk (SD card, internal disk or network
// share) of a device as listed by the device.
namespace Axis.Vapix.Disks
{
    public class Disk
    {
        public const string SDCardId = "SD_DISK";

        public const string NetworkShareId = "NetworkShare";

        public Disk(string id, string name, long totalSize, long freeSize, int cleanupLevel, int cleanupMaxAge, CleanupPolicy cleanupPolicy,
                    DiskStatus status, bool isDiskFull, bool isDiskLocked, bool isDiskReadOnly, DiskFileSystem fileSystem, string group,
                    RequiredFileSystem requiredFileSystem, bool isEncryptionEnabled, bool isEncryptable)
        {
            Id = id;
            Name = name;
            TotalSize = totalSize;
            FreeSize = freeSize;
            CleanupLevel = cleanupLevel;
            CleanupMaxAge = cleanupMaxAge;
            CleanupPolicy = cleanupPolicy;
            Status = status;
            IsDiskFull = isDiskFull;
            IsDiskLocked = isDiskLocked;
            IsDiskReadOnly = isDiskReadOnly;
            FileSystem = fileSystem;
            Group = group;
            RequiredFileSystem = requiredFileSystem;
            IsEncryptionEnabled = isEncryptionEnabled;
            IsEncryptable = isEncryptable;
        }

        public string Id { get; }

        public string Name { get; }

        /// <summary>In kB.</summary>
        public long TotalSize { get; }

        /// <summary>In kB.</summary>
        public long FreeSize { get; }

        public int CleanupLevel { get; }

        public int CleanupMaxAge { get; }

        public CleanupPolicy CleanupPolicy { get; }

        public DiskStatus Status { get; }

        public bool IsDiskFull { get; }

        public bool IsDiskLocked { get; }

        public bool IsDiskReadOnly { get; }

        public DiskFileSystem FileSystem { get; }

        public string Group { get; }

        public RequiredFileSystem RequiredFileSystem { get; }

        public bool IsEncryptionEnabled { get; }

        public bool IsEncryptable { get; }

        public bool IsDiskEncrypted => IsEncryptionEnabled;

        /// <summary>SD card slots are SD_DISK, SD_DISK_2, ...</summary>
        public bool IsSDCard => Id != null && Id.StartsWith(SDCardId, System.StringComparison.Ordinal);

        public bool IsNetworkShare => Id == NetworkShareId;

        /// <summary>What follows SD_DISK in the id of an SD card slot ("" for the first slot).</summary>
        public string SDCardIdSuffix => IsSDCard ? Id.Substring(SDCardId.Length) : string.Empty;

        public override string ToString() => $"{Id} ({Status}, {FileSystem})";
    }
}
