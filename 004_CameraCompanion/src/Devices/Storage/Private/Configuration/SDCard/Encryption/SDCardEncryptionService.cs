using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.Disks;
using CameraCompanion.Wrappers.Vapix.Disks;

namespace CameraCompanion.Devices.Storage.Private.Configuration.SDCard.Encryption
{
    /// <summary>
    /// Changes the encryption of a memory card. The passphrase is the device password (the site
    /// password), which is why SDCardEncryptionPasswordChanger changes it along with that password.
    /// A card changed either way is formatted and mounted again, as its data cannot be kept.
    /// </summary>
    internal class SDCardEncryptionService : ISDCardEncryptionService
    {
        private readonly IDiskClientWrapper diskClientWrapper;

        public SDCardEncryptionService(IDiskClientWrapper diskClientWrapper)
        {
            this.diskClientWrapper = diskClientWrapper;
        }

        public async Task EnableSDCardEncryptionAsync(Device device, string diskId, CancellationToken ct)
        {
            await TryUnmountAsync(device, diskId, ct);
            await diskClientWrapper.EnableEncryptionAsync(device, diskId, device.Credentials.Password, ct);
            await FormatAndMountAsync(device, diskId, ct);
        }

        public async Task DisableSDCardEncryptionAsync(Device device, string diskId, CancellationToken ct)
        {
            await TryUnmountAsync(device, diskId, ct);
            await diskClientWrapper.DisableEncryptionAsync(device, diskId, ct);
            await FormatAndMountAsync(device, diskId, ct);
        }

        private async Task TryUnmountAsync(Device device, string diskId, CancellationToken ct)
        {
            try
            {
                await diskClientWrapper.UnmountDiskAsync(device, diskId, ct);
            }
            catch (VapixException e)
            {
                Log.Warn($"Failed to unmount {diskId} on {device}: {e}");
            }
        }

        private async Task FormatAndMountAsync(Device device, string diskId, CancellationToken ct)
        {
            await diskClientWrapper.FormatDiskAsync(device, diskId, DiskFileSystem.Ext4, ct);
            await diskClientWrapper.MountDiskAsync(device, diskId, ct);
        }
    }
}
