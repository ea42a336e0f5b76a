using System.Threading.Tasks;

namespace CameraCompanion.Devices.Cache
{
    /// <summary>
    /// Caches device capabilities by serial number.
    /// </summary>
    public interface IDeviceCapabilitiesCache
    {
        Task<CameraCompanion.Devices.DeviceCapabilities> GetDeviceCapabilitiesAsync(string serialNumber);
    }
}
