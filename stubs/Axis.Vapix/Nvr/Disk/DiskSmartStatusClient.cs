// Stand-in for the maker's Axis.Vapix recorder disk API: a disk of the simulated recorder is
// healthy while it is mounted.
namespace Axis.Vapix.Nvr.Disk
{
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Disks;
    using Axis.Vapix.Simulation;

    public class DiskSmartStatusClient : IDiskSmartStatusClient
    {
        public async Task<DiskSmartStatus> GetDiskSmartStatusAsync(VapixDevice device, CancellationToken ct)
        {
            SimulatedRecorder.Of(device, UserGroup.Viewer);
            var disks = SimulatedDisks.Of(SimulatedDevices.Reach(device));
            return new DiskSmartStatus(disks.ToDictionary(d => d.Id, d => d.Status == DiskStatus.Mounted));
        }
    }
}
