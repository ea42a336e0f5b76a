// Stand-in for the maker's Axis.Vapix image API: JPEG snapshots of a video source.
namespace Axis.Vapix.Image
{
    using System.Threading;
    using System.Threading.Tasks;

    public interface IImageClient
    {
        Task<byte[]> GetSnapshotAsync(VapixVideoSource videoSource, SnapshotOptions options, CancellationToken ct);
    }
}
