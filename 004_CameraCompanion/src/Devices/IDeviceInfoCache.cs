/*
 * Cache contract that yields DeviceInfo, looked up either by serial number or by Device.
 */
using System.Threading.Tasks;

namespace CameraCompanion.Devices
{
    public interface IDeviceInfoCache
    {
        Task<DeviceInfo> GetDeviceInfoAsync(string serialNumber);

        Task<DeviceInfo> GetDeviceInfoAsync(Device device);
    }
}
