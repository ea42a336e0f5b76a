/*
 * Declares a try-style asynchronous lookup of capabilities info by NVR serial number.
 */
using System.Threading.Tasks;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;

namespace CameraCompanion.Configuration.Caching.Nvr
{
    public interface INvrCapabilitiesCache
    {
        Task<NvrCapabilitiesInfo> TryGetAsync(string serialNumber);
    }
}
