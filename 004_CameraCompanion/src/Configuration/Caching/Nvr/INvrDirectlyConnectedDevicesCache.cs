/*
 * Declares asynchronous lookup of directly connected devices for an NVR serial number, returned as
 * a read-only collection.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers;

namespace CameraCompanion.Configuration.Caching.Nvr
{
    public interface INvrDirectlyConnectedDevicesCache
    {
        Task<IReadOnlyCollection<DirectlyConnectedDevice>> GetAsync(string serialNumber);
    }
}
