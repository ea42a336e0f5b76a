/*
 * Makes EXT4 the required file system on a device's SD cards. Disks are listed once, then each SD
 * card not already requiring EXT4 is checked in turn. A card is switched only when its
 * capabilities report EXT4 as a supported required file system. All calls run one after another
 * under the given token.
 */
using Axis.Vapix.Disks;
using CameraCompanion.Wrappers.Vapix.Disks;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static Axis.Core.Contracts.Parameter;

namespace CameraCompanion.Devices.Storage.SDCard.Private
{
    internal class SDCardAutoFormatService : ISDCardAutoFormatService
    {
        private readonly IDiskClientWrapper diskClientWrapper;

        public SDCardAutoFormatService(IDiskClientWrapper diskClientWrapper)
        {
            this.diskClientWrapper = diskClientWrapper;
        }

        public async Task SetAutoFormatAsync(Device device, CancellationToken ct)
        {
            RequiresNotNull(device);

            var allDisks = await diskClientWrapper.ListDisksAsync(device, ct);

            // Cards already requiring EXT4 are skipped, so they are never queried or set again.
            foreach (var disk in allDisks.Where(disk => disk.IsSDCard && disk.RequiredFileSystem != RequiredFileSystem.EXT4))
            {
                var diskCapabilities = await diskClientWrapper.GetCapabilitiesAsync(device, disk.Id, ct);

                // A card without EXT4 capability is left unchanged.
                if (diskCapabilities.FileSystemCapabilities.Contains(_ => _.FileSystem == DiskFileSystem.EXT4 && _.RequiredFileSystemSupported))
                {
                    await diskClientWrapper.SetRequiredFileSystemAsync(device, disk.Id, RequiredFileSystem.EXT4, ct);
                }
            }
        }
    }
}
