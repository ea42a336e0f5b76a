// Stand-in for the maker's Axis.Vapix video output API client.
namespace Axis.Vapix.VideoOutput
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IVideoOutputClient
    {
        Task<IReadOnlyList<VideoSource>> GetVideoSourcesAsync(VapixDevice device, CancellationToken ct);

        Task SetVideoSourceAsync(VapixDevice device, VideoSource source, CancellationToken ct);
    }
}
