using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Vapix.Disks;
using CameraCompanion.Wrappers.Vapix.Disks;

namespace CameraCompanion.Devices.Storage.Disks.Private
{
    /// <summary>
    /// Disk health of a recorder: OK only while every disk reports a working state; the
    /// temperature is that of the warmest disk. A recorder without disks gives null.
    /// </summary>
    internal class DiskHealthService : IDiskHealthService
    {
        private static readonly DiskStatus[] HealthyStates = { DiskStatus.Ok, DiskStatus.Mounted, DiskStatus.Available, DiskStatus.Connected };

        private readonly IDiskClientWrapper diskClientWrapper;

        public DiskHealthService(IDiskClientWrapper diskClientWrapper)
        {
            this.diskClientWrapper = diskClientWrapper;
        }

        public async Task<DiskHealthStatus> GetNvrDiskHealthAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            var health = (await diskClientWrapper.GetDiskHealthAsync(device, ct).ConfigureAwait(false)).ToList();
            if (!health.Any())
            {
                return null;
            }

            return new DiskHealthStatus(health.All(h => HealthyStates.Contains(h.DiskStatus)), health.Max(h => h.Temperature));
        }
    }
}
