/*
 * Declares asynchronous lookup of storage limits for an NVR serial, returned as an enumerable.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Axis.Vapix.Recordings.Storage;

namespace CameraCompanion.Configuration.Caching.Nvr
{
    public interface INvrStorageLimitCache
    {
        Task<IEnumerable<StorageLimit>> GetAsync(string serial);
    }
}
