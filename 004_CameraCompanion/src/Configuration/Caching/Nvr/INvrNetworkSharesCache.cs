/*
 * Declares asynchronous lookup of listed network shares for an NVR serial number, returned as a
 * read-only list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage;

namespace CameraCompanion.Configuration.Caching.Nvr
{
    public interface INvrNetworkSharesCache
    {
        Task<IReadOnlyList<NvrListedNetworkShareInfo>> GetAsync(string serialNumber);
    }
}
