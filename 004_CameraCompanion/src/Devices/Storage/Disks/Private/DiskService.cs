using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix.Disks;
using CameraCompanion.Wrappers.Vapix.Disks;

namespace CameraCompanion.Devices.Storage.Disks.Private
{
    /// <summary>
    /// Mounts the disks of a device that are not mounted yet; mounted disks are left alone.
    /// </summary>
    internal class DiskService : IDiskService
    {
        private readonly IDiskClientWrapper diskClientWrapper;

        public DiskService(IDiskClientWrapper diskClientWrapper)
        {
            this.diskClientWrapper = diskClientWrapper;
        }

        public async Task MountDiskAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            var disks = await diskClientWrapper.ListDisksAsync(device, ct).ConfigureAwait(false);
            foreach (var disk in disks.Where(d => d.Status != DiskStatus.Mounted))
            {
                Log.Info($"Mounting disk {disk.Id} on {device}.");
                await diskClientWrapper.MountDiskAsync(device, disk.Id, ct).ConfigureAwait(false);
            }
        }
    }
}
