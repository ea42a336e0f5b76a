// Stand-in for the maker's Axis.Vapix zipstream API: whether a device supports zipstream compression.
namespace Axis.Vapix.ZipStream
{
    using System.Threading;
    using System.Threading.Tasks;

    public interface IZipStreamClient
    {
        Task<bool> IsZipStreamSupportedAsync(VapixDevice device, UserGroup userGroup, CancellationToken ct);
    }
}
