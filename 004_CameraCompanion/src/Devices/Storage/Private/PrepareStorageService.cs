using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.Disks;
using CameraCompanion.Devices.Storage.NetworkStorage;
using CameraCompanion.Devices.Storage.SDCard;
using CameraCompanion.Wrappers.Vapix.Disks;

namespace CameraCompanion.Devices.Storage.Private
{
    /// <summary>
    /// Gets a device's SD cards and network share ready for recording: the disk is mounted and its
    /// automatic cleanup set. An SD card that the confirm step warns about (not EXT4 and not
    /// unmounted, see <see cref="SdCardFormatWarningHelper"/>) is first formatted to EXT4, which
    /// deletes its recordings; an EXT4 card keeps them. Share steps that fail with a Vapix error
    /// raise PrepareStorageException.
    /// </summary>
    internal class PrepareStorageService : IPrepareStorageService
    {
        private readonly IDiskClientWrapper diskClientWrapper;
        private readonly INetworkShareService networkShareService;

        public PrepareStorageService(IDiskClientWrapper diskClientWrapper, INetworkShareService networkShareService)
        {
            this.diskClientWrapper = diskClientWrapper;
            this.networkShareService = networkShareService;
        }

        public async Task<IReadOnlyList<Disk>> PrepareSDCardsAsync(Device device, IEnumerable<Disk> disks, CancellationToken ct, int? maxCleanUpAge = null)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNull(disks, nameof(disks));

            var ids = disks.Select(d => d.Id).ToList();
            foreach (var disk in disks)
            {
                var card = disk;
                if (SdCardFormatWarningHelper.ShouldDisplayFormatWarning(card))
                {
                    if (card.Status == DiskStatus.Mounted)
                    {
                        await diskClientWrapper.UnmountDiskAsync(device, card.Id, ct);
                    }

                    Log.Info($"Formatting {card.Id} on {device}.");
                    await diskClientWrapper.FormatDiskAsync(device, card.Id, DiskFileSystem.Ext4, ct);
                    card = await GetDiskAsync(device, card.Id, ct);
                }

                await MountAndSetCleanupAsync(device, card, maxCleanUpAge, ct);
            }

            return (await diskClientWrapper.ListDisksAsync(device, ct)).Where(d => ids.Contains(d.Id)).ToList();
        }

        public Task<Disk> PrepareNetworkShareAsync(Device device, Disk disk, CancellationToken ct, int? maxCleanUpAge = null)
        {
            Parameter.RequiresNotNull(disk, nameof(disk));
            return OnShareAsync(device, "prepare the network share", async () =>
            {
                await diskClientWrapper.SetAutomaticDiskCleanupAsync(device, disk.Group, maxCleanUpAge, ct);
                return await GetDiskAsync(device, disk.Id, ct);
            });
        }

        public async Task<Disk> PrepareNewNetworkShareAsync(Device device, NetworkShareInfo networkShareInfo, CancellationToken ct, int? maxCleanUpAge = null)
        {
            // The device has one share slot, so a share it records to now is let go first.
            await UnmountAndUnbindExistingNetworkShareAsync(device, ct);
            return await AddAndMountNewNetworkShareAsync(device, networkShareInfo, ct, maxCleanUpAge);
        }

        public Task UnbindAndRemoveExistingNetworkShareAsync(Device device, string niceName, CancellationToken ct)
            => OnShareAsync(device, $"remove the network share {niceName}", async () =>
            {
                var shares = await networkShareService.ListNetworkSharesAsync(device, ct);
                foreach (var share in shares.Where(s => s.NiceName == niceName).ToList())
                {
                    if (share.IsBound)
                    {
                        await networkShareService.UnbindNetworkShareAsync(device, share.ShareId, ct);
                    }

                    await networkShareService.RemoveNetworkShareAsync(device, share.ShareId, ct);
                }

                return null;
            });

        public Task<Disk> AddAndMountNewNetworkShareAsync(Device device, NetworkShareInfo networkShareInfo, CancellationToken ct, int? maxCleanUpAge = null)
        {
            Parameter.RequiresNotNull(networkShareInfo, nameof(networkShareInfo));
            return OnShareAsync(device, $"add the network share {networkShareInfo.NiceName}", async () =>
            {
                var shareId = await networkShareService.ConnectNetworkShareAsync(device, networkShareInfo, ct);
                var diskId = await networkShareService.BindNetworkShareAsync(device, shareId, autoMount: true);
                var disk = await GetDiskAsync(device, diskId, ct);
                if (disk == null || disk.Status == DiskStatus.Failed)
                {
                    await UnbindAndRemoveExistingNetworkShareAsync(device, networkShareInfo.NiceName, ct);
                    throw new PrepareStorageException($"The network share {networkShareInfo.NiceName} could not be mounted on {device}.");
                }

                await MountAndSetCleanupAsync(device, disk, maxCleanUpAge, ct);
                return await GetDiskAsync(device, diskId, ct);
            });
        }

        public Task UnmountAndUnbindExistingNetworkShareAsync(Device device, CancellationToken ct)
            => OnShareAsync(device, "unmount and unbind the network share", async () =>
            {
                var shareDisk = await GetDiskAsync(device, Disk.NetworkShareId, ct);
                if (shareDisk != null && shareDisk.Status == DiskStatus.Mounted)
                {
                    await diskClientWrapper.UnmountDiskAsync(device, shareDisk.Id, ct);
                }

                foreach (var share in (await networkShareService.ListNetworkSharesAsync(device, ct)).Where(s => s.IsBound).ToList())
                {
                    await networkShareService.UnbindNetworkShareAsync(device, share.ShareId, ct);
                }

                return null;
            });

        private async Task MountAndSetCleanupAsync(Device device, Disk disk, int? maxCleanUpAge, CancellationToken ct)
        {
            if (disk.Status != DiskStatus.Mounted)
            {
                Log.Info($"Mounting disk {disk.Id} on {device}.");
                await diskClientWrapper.MountDiskAsync(device, disk.Id, ct);
            }

            await diskClientWrapper.SetAutomaticDiskCleanupAsync(device, disk.Group, maxCleanUpAge, ct);
        }

        private async Task<Disk> GetDiskAsync(Device device, string diskId, CancellationToken ct)
            => (await diskClientWrapper.ListDisksAsync(device, ct)).FirstOrDefault(d => d.Id == diskId);

        private static async Task<Disk> OnShareAsync(Device device, string what, Func<Task<Disk>> step)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            try
            {
                return await step();
            }
            catch (VapixException e)
            {
                throw new PrepareStorageException($"Failed to {what} on {device}.", e);
            }
        }
    }
}
