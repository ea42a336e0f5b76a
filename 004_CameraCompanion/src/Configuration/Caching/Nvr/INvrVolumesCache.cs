/*
 * Declares asynchronous lookup of storage volume info for an NVR serial, returned as an
 * enumerable.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;

namespace CameraCompanion.Configuration.Caching.Nvr
{
    public interface INvrVolumesCache
    {
        Task<IEnumerable<NvrStorageVolumeInfo>> GetAsync(string serial);
    }
}
