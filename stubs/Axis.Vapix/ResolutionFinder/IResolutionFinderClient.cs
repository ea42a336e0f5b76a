// Stand-in for the maker's Axis.Vapix device API: finds the resolution a device draws privacy masks in.
namespace Axis.Vapix.ResolutionFinder
{
    using System.Threading;
    using System.Threading.Tasks;

    public interface IResolutionFinderClient
    {
        Task<string> GetPrivacyMaskResolutionAsync(VapixDevice device, CancellationToken ct);
    }
}
