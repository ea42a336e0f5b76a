/*
 * Returns DeviceCapabilities for a serial number asynchronously, without cancellation.
 */
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Cache
{
    public interface IDeviceCapabilitiesCache
    {
        Task<DeviceCapabilities> GetDeviceCapabilitiesAsync(string serialNumber);
    }
}
