/*
 * Cache contract that yields DeviceCapabilities asynchronously, keyed by device serial number.
 */
using System.Threading.Tasks;

namespace CameraCompanion.Devices
{
    public interface IDeviceCapabilitiesCache
    {
        Task<DeviceCapabilities> GetDeviceCapabilitiesAsync(string serialNumber);
    }
}
