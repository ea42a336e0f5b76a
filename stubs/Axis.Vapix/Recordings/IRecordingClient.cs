// Stand-in for the maker's Axis.Vapix.Recordings API: lists the recordings a device stores.
namespace Axis.Vapix.Recordings
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IRecordingClient
    {
        Task<IEnumerable<VapixRecording>> ListRecordingsAsync(VapixDevice device, SearchOptions options, CancellationToken ct);

        Task<IEnumerable<VapixRecording>> ListActiveRecordingsAsync(VapixDevice device, CancellationToken ct);
    }
}
