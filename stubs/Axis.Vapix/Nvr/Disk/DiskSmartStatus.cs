// Stand-in for the maker's Axis.Vapix recorder disk API: S.M.A.R.T. health of the recorder's disks.
namespace Axis.Vapix.Nvr.Disk
{
    using System.Collections.Generic;

    public class DiskSmartStatus
    {
        public DiskSmartStatus(IReadOnlyDictionary<string, bool> healthyByDisk)
        {
            HealthyByDisk = healthyByDisk;
        }

        public IReadOnlyDictionary<string, bool> HealthyByDisk { get; }
    }
}
