// Stand-in for the maker's Axis.Vapix recording storage API: the limits live in the simulated
// recorder; a limit can be set on any share or volume the recorder has (0 means no limit).
namespace Axis.Vapix.Recordings.Storage
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Nvr;

    public class RecordingStorageClient : IRecordingStorageClient
    {
        public async Task<NvrResponse<RecordingStorageResult, IEnumerable<StorageLimit>>> GetRecordingStorageLimitsAsync(VapixDevice device, CancellationToken ct, string diskId = null)
        {
            var recorder = SimulatedRecorder.Of(device, UserGroup.Viewer);
            var limits = recorder.Limits.Where(l => diskId == null || l.Key == diskId).Select(l => new StorageLimit(l.Key, l.Value, 0)).ToList();
            return new NvrResponse<RecordingStorageResult, IEnumerable<StorageLimit>>(RecordingStorageResult.Success, limits);
        }

        public async Task<NvrResponse<RecordingStorageResult>> SetRecordingStorageLimitAsync(VapixDevice device, string diskId, long size, CancellationToken ct)
        {
            var recorder = SimulatedRecorder.Of(device);
            var known = recorder.Volumes.Any(v => v.StorageId == diskId) || recorder.Shares.Any(s => s.Mac == diskId);
            if (!known)
            {
                return new NvrResponse<RecordingStorageResult>(RecordingStorageResult.NotFound);
            }

            recorder.Limits[diskId] = size;
            return new NvrResponse<RecordingStorageResult>(RecordingStorageResult.Success);
        }
    }
}
