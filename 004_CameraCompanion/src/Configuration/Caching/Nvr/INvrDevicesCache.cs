/*
 * Declares asynchronous lookup of listed storage devices for an NVR serial, returned as a
 * read-only collection.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage;

namespace CameraCompanion.Configuration.Caching.Nvr
{
    public interface INvrDevicesCache
    {
        Task<IReadOnlyCollection<NvrListedStorageDevice>> GetAsync(string serial);
    }
}
