// Stand-in for the maker's Axis.Vapix recorder storage volume API: answers from the simulated recorder.
namespace Axis.Vapix.Nvr.Storage.Volume
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    public class StorageVolumeClient : IStorageVolumeClient
    {
        public async Task<NvrResponse<NvrDiskResult>> CreateStorageVolumeAsync(VapixDevice device, string storageId, int maxAge, CancellationToken ct)
        {
            var recorder = SimulatedRecorder.Of(device);
            if (recorder.Volumes.Any(v => v.StorageId == storageId))
            {
                return Answer(NvrDiskResult.AlreadyExists);
            }

            recorder.Volumes.Add(new NvrStorageVolume(storageId, maxAge));
            return Answer(NvrDiskResult.Ok);
        }

        public async Task<NvrResponse<NvrDiskResult>> UpdateStorageVolumeAsync(VapixDevice device, string storageId, int maxAge, CancellationToken ct)
        {
            var volume = SimulatedRecorder.Of(device).Volumes.FirstOrDefault(v => v.StorageId == storageId);
            if (volume == null)
            {
                return Answer(NvrDiskResult.NotFound);
            }

            volume.MaxAge = maxAge;
            return Answer(NvrDiskResult.Ok);
        }

        public async Task<NvrResponse<NvrDiskResult, IEnumerable<NvrStorageVolume>>> ListStorageVolumesAsync(VapixDevice device, CancellationToken ct)
        {
            var volumes = SimulatedRecorder.Of(device, UserGroup.Viewer).Volumes.Select(v => new NvrStorageVolume(v.StorageId, v.MaxAge)).ToList();
            return new NvrResponse<NvrDiskResult, IEnumerable<NvrStorageVolume>>(NvrDiskResult.Ok, volumes);
        }

        public async Task<NvrResponse<NvrDiskResult>> DeleteStorageVolumeAsync(VapixDevice device, string storageId, CancellationToken ct)
        {
            var removed = SimulatedRecorder.Of(device).Volumes.RemoveAll(v => v.StorageId == storageId) > 0;
            return Answer(removed ? NvrDiskResult.Ok : NvrDiskResult.NotFound);
        }

        private static NvrResponse<NvrDiskResult> Answer(NvrDiskResult result) => new NvrResponse<NvrDiskResult>(result);
    }
}
