// Stand-in for the maker's Axis.Vapix recorder storage volume API.
namespace Axis.Vapix.Nvr.Storage.Volume
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IStorageVolumeClient
    {
        Task<NvrResponse<NvrDiskResult>> CreateStorageVolumeAsync(VapixDevice device, string storageId, int maxAge, CancellationToken ct);

        Task<NvrResponse<NvrDiskResult>> UpdateStorageVolumeAsync(VapixDevice device, string storageId, int maxAge, CancellationToken ct);

        Task<NvrResponse<NvrDiskResult, IEnumerable<NvrStorageVolume>>> ListStorageVolumesAsync(VapixDevice device, CancellationToken ct);

        Task<NvrResponse<NvrDiskResult>> DeleteStorageVolumeAsync(VapixDevice device, string storageId, CancellationToken ct);
    }
}
