// Stand-in for the maker's Axis.Vapix recording storage API: recording limits per storage id on a recorder.
namespace Axis.Vapix.Recordings.Storage
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Nvr;

    public interface IRecordingStorageClient
    {
        Task<NvrResponse<RecordingStorageResult, IEnumerable<StorageLimit>>> GetRecordingStorageLimitsAsync(VapixDevice device, CancellationToken ct, string diskId = null);

        Task<NvrResponse<RecordingStorageResult>> SetRecordingStorageLimitAsync(VapixDevice device, string diskId, long size, CancellationToken ct);
    }
}
