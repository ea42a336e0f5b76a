// Stand-in for the maker's Axis.Vapix recording storage API: lists each storage the simulated recorder records to
// (its mounted disks, its volumes, the shares it offers) with its limit (0 means no limit; a limit can be set on any
// of them) and the size in KB of the recordings stored there (SimulatedRecordings): a disk holds all the recorder
// records, a volume "storage_<serial>" what it records of that camera, a share what its camera records on its share.
namespace Axis.Vapix.Recordings.Storage
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Disks;
    using Axis.Vapix.Nvr;
    using Axis.Vapix.Simulation;

    public class RecordingStorageClient : IRecordingStorageClient
    {
        public async Task<NvrResponse<RecordingStorageResult, IEnumerable<StorageLimit>>> GetRecordingStorageLimitsAsync(VapixDevice device, CancellationToken ct, string diskId = null)
        {
            var recorder = SimulatedRecorder.Of(device, UserGroup.Viewer);
            var limits = Storages(device, recorder).Where(s => diskId == null || s.Id == diskId)
                .Select(s => new StorageLimit(s.Id, recorder.Limits.TryGetValue(s.Id, out var size) ? size : 0, s.UsedKB)).ToList();
            return new NvrResponse<RecordingStorageResult, IEnumerable<StorageLimit>>(RecordingStorageResult.Success, limits);
        }

        public async Task<NvrResponse<RecordingStorageResult>> SetRecordingStorageLimitAsync(VapixDevice device, string diskId, long size, CancellationToken ct)
        {
            var recorder = SimulatedRecorder.Of(device);
            if (Storages(device, recorder).All(s => s.Id != diskId))
            {
                return new NvrResponse<RecordingStorageResult>(RecordingStorageResult.NotFound);
            }

            recorder.Limits[diskId] = size;
            return new NvrResponse<RecordingStorageResult>(RecordingStorageResult.Success);
        }

        private static IEnumerable<(string Id, long UsedKB)> Storages(VapixDevice device, SimulatedRecorder recorder)
        {
            var simulated = SimulatedDevices.Reach(device);
            var recordings = SimulatedRecordings.Of(simulated);
            long SharedKB(SimulatedDevice camera) => camera == null ? 0 : SimulatedRecordings.Of(camera).SizeInKB(r => r.DiskId == Disk.NetworkShareId, camera.UtcNow);
            return SimulatedDisks.Of(simulated).Where(d => d.Status == DiskStatus.Mounted).Select(d => (d.Id, recordings.SizeInKB(r => true, simulated.UtcNow)))
                .Concat(recorder.Volumes.Select(v => (v.StorageId, recordings.SizeInKB(r => "storage_" + r.DiskId.Split(':')[0] == v.StorageId, simulated.UtcNow))))
                .Concat(recorder.Shares.Select(s => (s.Mac, SharedKB(SimulatedDevices.TryFindBySerialNumber(s.Mac)))))
                .ToList();
        }
    }
}
