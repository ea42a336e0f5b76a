/*
 * Decides whether a disk may be encrypted: it must be an SD card, must not be in the
 * encryption-failed state and must not be locked.
 */
using Axis.Vapix.Disks;

namespace CameraCompanion.Devices.Storage.Private.Configuration.SDCard.Encryption
{
    static class DiskEncryptionExtensions
    {
        public static bool IsEncryptable(this Disk source)
        {
            return source.IsSDCard
                   && source.Status != DiskStatus.EncryptionFailed
                   && source.IsDiskLocked == false;
        }
    }
}
