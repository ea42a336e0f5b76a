// Stand-in for the maker's Axis.Vapix recorder disk API.
namespace Axis.Vapix.Nvr.Disk
{
    using System.Threading;
    using System.Threading.Tasks;

    public interface IDiskSmartStatusClient
    {
        Task<DiskSmartStatus> GetDiskSmartStatusAsync(VapixDevice device, CancellationToken ct);
    }
}
