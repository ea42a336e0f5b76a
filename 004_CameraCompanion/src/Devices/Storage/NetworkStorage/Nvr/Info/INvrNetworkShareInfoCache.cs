/*
 * Cache that resolves recorder info from a camera serial or a recorder serial, with refresh and
 * removal taking a Camera. The interface and every member carry the same Obsolete message. Because
 * the attribute is not marked as an error, any use still builds but raises a warning.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info
{
    [Obsolete("Old cache for accessing ACRs, only works with network shares. Use NvrService or one of the nvr caches instead.")]
    public interface INvrNetworkShareInfoCache
    {
        [Obsolete("Old cache for accessing ACRs, only works with network shares. Use NvrService or one of the nvr caches instead.")]
        Task<NvrInfoBase> GetNvrInfoByCameraSerialAsync(string cameraSerialNumber);

        [Obsolete("Old cache for accessing ACRs, only works with network shares. Use NvrService or one of the nvr caches instead.")]
        Task<AccessibleDeviceNvrInfo> GetAccessibleNvrByNvrSerialAsync(string nvrSerialNumber);

        [Obsolete("Old cache for accessing ACRs, only works with network shares. Use NvrService or one of the nvr caches instead.")]
        Task RefreshAsync(Camera camera, CancellationToken ct);

        [Obsolete("Old cache for accessing ACRs, only works with network shares. Use NvrService or one of the nvr caches instead.")]
        Task RemoveAsync(Camera camera);
    }
}
