// Stand-in for the maker's Axis.Vapix disk API: disk states, file systems and cleanup policies.
// The upper-case members are the names some callers use for the same values.
namespace Axis.Vapix.Disks
{
    public enum DiskStatus
    {
        None,
        Unknown,
        Ok,
        Available,
        Connected,
        Mounted,
        UNMOUNTED,
        NotAvailable,
        Unavailable,
        NotReady,
        NOT_INITIALIZED,
        Failed,
        DetectingFileSystem,
        KeyNotSet,
        ENCRYPTED,
        EncryptionFailed,
    }

    public enum DiskFileSystem
    {
        Unknown,
        None,
        Vfat,
        Ext4,
        EXT4 = Ext4,
    }

    public enum RequiredFileSystem
    {
        None,
        EXT4,
    }

    public enum CleanupPolicy
    {
        None,
        Fifo,
    }
}
