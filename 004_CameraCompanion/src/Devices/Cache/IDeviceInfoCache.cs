/*
 * Returns DeviceInfo asynchronously, looked up either by serial number or from a Device.
 */
using System.Threading.Tasks;
using CameraCompanion.Devices;

namespace CameraCompanion.Devices.Cache
{
    public interface IDeviceInfoCache
    {
        Task<DeviceInfo> GetDeviceInfoAsync(string serialNumber);

        Task<DeviceInfo> GetDeviceInfoAsync(Device device);
    }
}
